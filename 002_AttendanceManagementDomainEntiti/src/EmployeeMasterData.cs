/*
 * Employee record with a key id and optional name, phone and email.
 */
namespace AttendanceManagement.Domain.Entities;
using System.ComponentModel.DataAnnotations;
public class EmployeeMasterData: BaseEntity
{
    [Key]
    public int EmpId { get; set; }
    public string? EmpName { get; set; }
    public string? PhoneNumber { get; set; }
    public string? Email { get; set; }
}
