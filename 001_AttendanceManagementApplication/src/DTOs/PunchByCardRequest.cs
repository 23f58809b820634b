/*
 * Single card UID for a card-based punch; defaults to an empty string.
 */
namespace AttendanceManagement.Application.DTOs
{
    public class PunchByCardRequest
    {
        public string CardUid { get; set; } = string.Empty;
    }
}
