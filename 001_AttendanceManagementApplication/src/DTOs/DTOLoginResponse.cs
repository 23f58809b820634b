/*
 * Returned by login: the access token and its expiration time, with the user's id, name and role.
 */
#nullable disable
namespace AttendanceManagement.Application.DTOs
{
    public class DTOLoginResponse
    {
        public string AccessToken { get; set; }
        public DateTime Expiration { get; set; }
        public int UserId { get; set; } 
        public string Username { get; set; } 
        public DTORole Role { get; set; }

    }
}
