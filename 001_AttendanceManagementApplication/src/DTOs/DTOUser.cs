/*
 * Target of UserProfile's User-to-DTOUser map; RoleId is nullable, so a user may have no role.
 */
#nullable disable
namespace AttendanceManagement.Application.DTOs
{
    public class DTOUser
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string PasswordHash { get; set; }
        public int? RoleId { get; set; }
        public DTORole Role { get; set; }
    }
}
