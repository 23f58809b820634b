using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AttendanceManagement.Api.Controllers
{
    /// <summary>
    /// Patient records; the paged search is open, since the WPF caller sends no token.
    /// </summary>
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class PatientController : ControllerBase
    {
        private readonly IPatientService _patientService;

        public PatientController(IPatientService patientService)
        {
            _patientService = patientService;
        }

        [AllowAnonymous]
        [HttpGet("paged")]
        public async Task<IActionResult> GetPaged(int pageNumber, int pageSize, string? search, string? cardUid, bool showDeleted = false)
        {
            return Ok(await _patientService.GetPatientsPagedAsync(pageNumber, pageSize, search, cardUid, showDeleted));
        }

        [HttpGet]
        public async Task<IActionResult> GetAll() => Ok(await _patientService.GetAllPatientAsync());

        [HttpGet("{id}")]
        public async Task<IActionResult> GetById(int id)
        {
            var patient = await _patientService.GetPatientByIdAsync(id);
            return patient == null ? NotFound("Patient not found.") : Ok(patient);
        }

        [HttpPost]
        public async Task<IActionResult> Add(PatientMasterDataDTO patient) => Ok(await _patientService.AddPatientAsync(patient));

        [HttpPut]
        public async Task<IActionResult> Update(PatientMasterDataDTO patient)
        {
            return await _patientService.UpdatePatientAsync(patient) ? Ok() : NotFound("Patient not found.");
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            return await _patientService.DeletePatientAsync(id) ? Ok() : NotFound("Patient not found.");
        }

        [HttpPut("{id}/revoke")]
        public async Task<IActionResult> Revoke(int id)
        {
            return await _patientService.RevokePatientAsync(id) ? Ok() : NotFound("Patient not found.");
        }
    }
}
