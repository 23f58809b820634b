/*
 * Password change input: a security key and the new password twice, each defaulting to an empty
 * string.
 */
namespace AttendanceManagement.Application.DTOs
{
    public class DTOChangePasswordRequest
    {
        public string SecurityKey { get; set; } = string.Empty;
        public string NewPassword { get; set; } = string.Empty;
        public string ConfirmPassword { get; set; } = string.Empty;
    }
}
