/*
 * Produces attendance report rows between two dates, taken as DateTime while the attendance
 * repository's range query uses DateOnly.
 */
using AttendanceManagement.Application.DTOs;

namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface IAttendanceReportService
    {
        Task<List<AttendanceReportDto>> GetAttendanceReportAsync(DateTime startDate, DateTime endDate);
    }
}
