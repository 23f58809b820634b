/*
 * Passes a report request for a start and end date straight to IReportRepository, returning its
 * task without awaiting. No range check happens here, so an end date before the start reaches the
 * repository as given.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;

namespace AttendanceManagement.Application.Services;

public class ReportService : IReportService
{
    private readonly IReportRepository _reportRepository;

    public ReportService(IReportRepository reportRepository)
    {
        _reportRepository = reportRepository;
    }

    public Task<GetReportResponseDto> GetReportAsync(DateOnly startDate, DateOnly endDate)
        => _reportRepository.GetReportAsync(startDate, endDate);
}
