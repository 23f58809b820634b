/*
 * Holds one employee's attendance for a single date, with a punch-in time and a punch-out time
 * that may not be set yet.
 */
namespace AttendanceManagement.Domain.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
public class EmployeeAttendance: BaseEntity
{
    [Key]
    public int Id { get; set; }
    /// <summary>
    /// Ties EmpId to the Employee navigation property below.
    /// </summary>
    [ForeignKey("Employee")]
    public int EmpId { get; set; }
    public DateOnly Date { get; set; }
    public TimeSpan PunchInTime { get; set; }
    /// <summary>
    /// Null while no punch-out has been recorded.
    /// </summary>
    public TimeSpan? PunchOutTime { get; set; }
    public EmployeeMasterData Employee { get; set; } = null!;
}
