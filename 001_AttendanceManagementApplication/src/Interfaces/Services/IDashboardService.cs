/*
 * Dashboard service contract with the same six methods as IDashboardRepository.
 */
using AttendanceManagement.Application.DTOs;

namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface IDashboardService
    {
        Task<DashboardQuickViewDto> GetQuickViewAsync();
        Task<List<PatientsVisitedByMonthDto>> GetPatientsVisitedByMonthAsync();
        Task<List<DayCountDto>> GetPatientsVisitedByDayAsync(int year, int month);
        Task<List<DayCountDto>> GetOpdsByDayAsync(int year, int month);
        Task<List<TreatmentShareDto>> GetOpenTreatmentsByTypeAsync();
        /// <summary>
        /// Closed shares take a year and month, while open shares take no period.
        /// </summary>
        Task<List<TreatmentShareDto>> GetClosedTreatmentsByTypeAsync(int year, int month);
    }
}
