/*
 * Role identifier and name, attached to users and to login responses.
 */
#nullable disable
namespace AttendanceManagement.Application.DTOs
{
    public class DTORole
    {
        public int ID {  get; set; }
        public string Name {  get; set; }
    }
}
