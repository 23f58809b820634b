/*
 * Employee master data as exchanged by the employee service, including the assigned card
 * identifier.
 */
#nullable disable
namespace AttendanceManagement.Application.DTOs
{
    public class EmployeeMasterDataDTO
    {
        public int EmpId {  get; set; }
        public string EmpName { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string CardId { get; set; }
    }
}
