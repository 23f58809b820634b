/*
 * Data-access contract for dashboard figures; IDashboardService exposes the same six methods with
 * matching signatures.
 */
using AttendanceManagement.Application.DTOs;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    public interface IDashboardRepository
    {
        Task<DashboardQuickViewDto> GetQuickViewAsync();
        Task<List<PatientsVisitedByMonthDto>> GetPatientsVisitedByMonthAsync();
        /// <summary>
        /// Year and month select a calendar month; results come back as one count per day.
        /// </summary>
        Task<List<DayCountDto>> GetPatientsVisitedByDayAsync(int year, int month);
        Task<List<DayCountDto>> GetOpdsByDayAsync(int year, int month);
        Task<List<TreatmentShareDto>> GetOpenTreatmentsByTypeAsync();
        Task<List<TreatmentShareDto>> GetClosedTreatmentsByTypeAsync(int year, int month);
    }
}
