using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AttendanceManagement.Api.Controllers
{
    /// <summary>
    /// Attendance by employee id (open: the Attendance screen sends no token), the attendance
    /// list and report, and NFC card lookup, punch and mapping.
    /// </summary>
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class EmployeeAttendanceController : ControllerBase
    {
        private readonly IEmployeeAttendanceService _attendanceService;
        private readonly IAttendanceReportService _reportService;
        private readonly ICardMappingService _cardMappingService;

        public EmployeeAttendanceController(
            IEmployeeAttendanceService attendanceService,
            IAttendanceReportService reportService,
            ICardMappingService cardMappingService)
        {
            _attendanceService = attendanceService;
            _reportService = reportService;
            _cardMappingService = cardMappingService;
        }

        [AllowAnonymous]
        [HttpPost("{employeeId}")]
        public async Task<IActionResult> Add(int employeeId)
        {
            try
            {
                return Ok(await _attendanceService.AddAttendanceAsync(employeeId));
            }
            // The service throws a plain Exception for an unknown employee; other failures stay errors.
            catch (Exception ex) when (ex.GetType() == typeof(Exception))
            {
                return NotFound(ex.Message);
            }
        }

        [HttpGet]
        public async Task<IActionResult> GetAll() => Ok(await _attendanceService.GetAllAttendanceAsync());

        [HttpGet("{attendanceId}")]
        public async Task<IActionResult> GetById(int attendanceId)
        {
            var attendance = await _attendanceService.GetAttendanceByIdAsync(attendanceId);
            return attendance == null ? NotFound("Attendance not found.") : Ok(attendance);
        }

        [HttpDelete("{attendanceId}")]
        public async Task<IActionResult> Delete(int attendanceId)
        {
            return await _attendanceService.DeleteEmployeeAttendanceByIdAsync(attendanceId) ? Ok() : NotFound("Attendance not found.");
        }

        [HttpGet("report")]
        public async Task<IActionResult> Report(DateTime startDate, DateTime endDate) =>
            Ok(await _reportService.GetAttendanceReportAsync(startDate, endDate));

        [HttpGet("nfc/employee")]
        public async Task<IActionResult> EmployeeByCard(string? cardUid)
        {
            var empId = await _cardMappingService.GetEmployeeIdByCardUidAsync(cardUid);
            return empId == null ? NotFound("This card is not mapped to any employee.") : Ok(new { empId });
        }

        [HttpPost("nfc/punch")]
        public async Task<IActionResult> Punch(PunchByCardRequest request)
        {
            try
            {
                var attendance = await _cardMappingService.MarkAttendanceByCardUidAsync(request.CardUid);
                return attendance == null ? NotFound("This card is not mapped to any employee.") : Ok(attendance);
            }
            // A card still mapped to a deleted employee: the same plain Exception as above.
            catch (Exception ex) when (ex.GetType() == typeof(Exception))
            {
                return NotFound(ex.Message);
            }
        }

        [HttpPost("nfc/map")]
        public async Task<IActionResult> Map(MapCardRequest request)
        {
            return await _cardMappingService.MapCardToEmployeeAsync(request.CardUid, request.EmpId)
                ? Ok()
                : BadRequest("Card UID is blank or the employee does not exist.");
        }
    }
}
