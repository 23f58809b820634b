#nullable disable
namespace AttendanceManagement.Application.DTOs
{
    /// <summary>
    /// Security keys are handed back at registration; each later lets one password change go
    /// through.
    /// </summary>
    public class DTORegisterResponse
    {
        public int UserId { get; set; }

        /// <summary>
        /// List of security keys.
        /// </summary>
        public List<string> SecurityKeys { get; set; } = new();
    }
}
