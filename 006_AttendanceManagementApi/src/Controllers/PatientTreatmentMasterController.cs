using AttendanceManagement.Application.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AttendanceManagement.Api.Controllers
{
    /// <summary>
    /// A patient's treatment courses and the prefill of a course's next treatment.
    /// </summary>
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class PatientTreatmentMasterController : ControllerBase
    {
        private readonly IPatientTreatmentMasterService _masterService;

        public PatientTreatmentMasterController(IPatientTreatmentMasterService masterService)
        {
            _masterService = masterService;
        }

        [HttpGet("open")]
        public async Task<IActionResult> GetOpen(int patientId) => Ok(await _masterService.GetOpenByPatientIdAsync(patientId));

        [HttpGet("by-patient")]
        public async Task<IActionResult> GetByPatient(int patientId) => Ok(await _masterService.GetAllByPatientIdAsync(patientId));

        [HttpGet("{masterId}/prefill")]
        public async Task<IActionResult> GetPrefill(int masterId)
        {
            var prefill = await _masterService.GetPrefillDataByMasterIdAsync(masterId);
            return prefill == null ? NotFound("No treatment found for this course.") : Ok(prefill);
        }
    }
}
