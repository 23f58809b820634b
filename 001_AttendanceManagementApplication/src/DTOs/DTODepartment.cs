/*
 * Department identifier and name, with nullable reference checks disabled for this file.
 */
#nullable disable
namespace AttendanceManagement.Application.DTOs
{
    public class DTODepartment
    {
        public int ID {  get; set; }
        public string Name { get; set; }
    }
}
