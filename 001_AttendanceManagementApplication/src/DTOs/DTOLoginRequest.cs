/*
 * Input for both login and registration; UserProfile skips PasswordHash when mapping it to User.
 */
#nullable disable
namespace AttendanceManagement.Application.DTOs
{
    public class DTOLoginRequest
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }
        public int RoleId { get; set; }
    }
}
