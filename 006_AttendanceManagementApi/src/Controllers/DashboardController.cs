using AttendanceManagement.Application.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AttendanceManagement.Api.Controllers
{
    /// <summary>
    /// Home screen counts and charts; a missing year or month means the current one.
    /// </summary>
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class DashboardController : ControllerBase
    {
        private readonly IDashboardService _dashboardService;

        public DashboardController(IDashboardService dashboardService)
        {
            _dashboardService = dashboardService;
        }

        [HttpGet("QuickView")]
        public async Task<IActionResult> QuickView() => Ok(await _dashboardService.GetQuickViewAsync());

        [HttpGet("PatientsVisitedByMonth")]
        public async Task<IActionResult> PatientsVisitedByMonth() => Ok(await _dashboardService.GetPatientsVisitedByMonthAsync());

        [HttpGet("PatientsVisitedByDay")]
        public async Task<IActionResult> PatientsVisitedByDay(int? year, int? month) =>
            Ok(await _dashboardService.GetPatientsVisitedByDayAsync(year ?? DateTime.Now.Year, month ?? DateTime.Now.Month));

        [HttpGet("OpdsByDay")]
        public async Task<IActionResult> OpdsByDay(int? year, int? month) =>
            Ok(await _dashboardService.GetOpdsByDayAsync(year ?? DateTime.Now.Year, month ?? DateTime.Now.Month));

        [HttpGet("OpenTreatmentsByType")]
        public async Task<IActionResult> OpenTreatmentsByType() => Ok(await _dashboardService.GetOpenTreatmentsByTypeAsync());

        [HttpGet("ClosedTreatmentsByType")]
        public async Task<IActionResult> ClosedTreatmentsByType(int? year, int? month) =>
            Ok(await _dashboardService.GetClosedTreatmentsByTypeAsync(year ?? DateTime.Now.Year, month ?? DateTime.Now.Month));
    }
}
