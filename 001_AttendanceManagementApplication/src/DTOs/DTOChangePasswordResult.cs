/*
 * Outcome of a password change, with an error message and the remaining security key count.
 */
namespace AttendanceManagement.Application.DTOs
{
    public class DTOChangePasswordResult
    {
        public bool Success { get; set; }
        public string? Error { get; set; }
        public int RemainingKeysCount { get; set; }
    }
}
