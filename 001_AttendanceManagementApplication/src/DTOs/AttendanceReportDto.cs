/*
 * Carries one employee's attendance status for a single date, as one row of an attendance report.
 */
using AttendanceManagement.Domain.Enums;

namespace AttendanceManagement.Application.DTOs
{
    public class AttendanceReportDto
    {
        public int EmpId { get; set; }
        public string? EmpName { get; set; }
        public DateTime Date { get; set; }
        public AttendanceStatus Status { get; set; }
    }
}
