/*
 * Builds the income and treatment report for a start and end date.
 */
using AttendanceManagement.Application.DTOs;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    public interface IReportRepository
    {
        Task<GetReportResponseDto> GetReportAsync(DateOnly startDate, DateOnly endDate);
    }
}
