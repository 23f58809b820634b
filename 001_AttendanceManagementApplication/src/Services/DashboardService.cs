/*
 * Passes dashboard queries straight through to the dashboard repository without transforming the
 * results. The quick view, the monthly visit series and the open-treatment shares take no filter,
 * while the daily visit counts, daily OPD counts and closed-treatment shares are scoped by year
 * and month. Any filtering, grouping and counting is the repository's work.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;

namespace AttendanceManagement.Application.Services;

public class DashboardService : IDashboardService
{
    private readonly IDashboardRepository _dashboardRepository;

    public DashboardService(IDashboardRepository dashboardRepository)
    {
        _dashboardRepository = dashboardRepository;
    }

    public async Task<DashboardQuickViewDto> GetQuickViewAsync()
    {
        return await _dashboardRepository.GetQuickViewAsync();
    }

    public async Task<List<PatientsVisitedByMonthDto>> GetPatientsVisitedByMonthAsync()
    {
        return await _dashboardRepository.GetPatientsVisitedByMonthAsync();
    }

    public async Task<List<DayCountDto>> GetPatientsVisitedByDayAsync(int year, int month)
    {
        return await _dashboardRepository.GetPatientsVisitedByDayAsync(year, month);
    }

    public async Task<List<DayCountDto>> GetOpdsByDayAsync(int year, int month)
    {
        return await _dashboardRepository.GetOpdsByDayAsync(year, month);
    }

    public async Task<List<TreatmentShareDto>> GetOpenTreatmentsByTypeAsync()
    {
        return await _dashboardRepository.GetOpenTreatmentsByTypeAsync();
    }

    public async Task<List<TreatmentShareDto>> GetClosedTreatmentsByTypeAsync(int year, int month)
    {
        return await _dashboardRepository.GetClosedTreatmentsByTypeAsync(year, month);
    }
}
