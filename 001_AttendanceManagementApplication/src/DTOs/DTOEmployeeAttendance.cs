/*
 * One attendance record for an employee on a date; PunchOutTime is nullable while PunchInTime is
 * not, so a record can exist before its punch-out is set.
 */
#nullable disable
namespace AttendanceManagement.Application.DTOs
{
    public class DTOEmployeeAttendance
    {
        public int Id { get; set; }
        public int EmpId { get; set; }
        public string? EmpName { get; set; }
        public DateOnly Date { get; set; }
        public TimeSpan PunchInTime { get; set; }
        public TimeSpan? PunchOutTime { get; set; }
    }
}
