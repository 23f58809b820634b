using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Enums;
using AttendanceManagement.Application.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AttendanceManagement.Api.Controllers
{
    /// <summary>
    /// Patient visits, by patient id or by NFC card, and the card-to-patient mapping.
    /// </summary>
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class PatientVisitController : ControllerBase
    {
        private readonly IPatientVisitService _visitService;
        private readonly IPatientCardMappingService _cardMappingService;

        public PatientVisitController(IPatientVisitService visitService, IPatientCardMappingService cardMappingService)
        {
            _visitService = visitService;
            _cardMappingService = cardMappingService;
        }

        /// <summary>
        /// The service logs its steps under this controller's name and a new trace id.
        /// </summary>
        [HttpPost("nfc/map")]
        public async Task<IActionResult> MapCardToPatient(MapCardToPatientRequest request)
        {
            var result = await _cardMappingService.MapCardToPatientAsync(
                request.CardUid, request.PatientId, nameof(PatientVisitController), nameof(MapCardToPatient), Guid.NewGuid());
            return result switch
            {
                MapCardResult.Success => Ok(),
                MapCardResult.CardAlreadyMappedToOtherPatient => Conflict("Card is already mapped to another patient."),
                _ => BadRequest("Patient not found.")
            };
        }

        [HttpGet("nfc/patient")]
        public async Task<IActionResult> GetPatientByCard(string cardUid)
        {
            var patientId = await _cardMappingService.GetPatientIdByCardUidAsync(cardUid);
            return patientId == null ? NotFound("Card is not mapped to a patient.") : Ok(new { patientId });
        }

        [HttpPost("nfc/punch")]
        public async Task<IActionResult> PunchByCard(PunchByCardRequest request)
        {
            try
            {
                var visit = await _cardMappingService.MarkVisitByCardUidAsync(request.CardUid);
                return visit == null ? NotFound("Card is not mapped to a patient.") : Ok(visit);
            }
            // A card still mapped to a deleted patient: the same plain Exception as below.
            catch (Exception ex) when (ex.GetType() == typeof(Exception))
            {
                return NotFound(ex.Message);
            }
        }

        [HttpPost("{patientId}")]
        public async Task<IActionResult> AddVisit(int patientId)
        {
            try
            {
                return Ok(await _visitService.AddVisitAsync(patientId));
            }
            // The service throws a plain Exception for an unknown patient; other failures stay errors.
            catch (Exception ex) when (ex.GetType() == typeof(Exception))
            {
                return NotFound(ex.Message);
            }
        }

        [HttpGet]
        public async Task<IActionResult> GetAll() => Ok(await _visitService.GetAllVisitsAsync());

        [HttpGet("paged")]
        public async Task<IActionResult> GetPaged(int pageNumber, int pageSize, int? patientId, DateOnly? fromDate, DateOnly? toDate)
        {
            return Ok(await _visitService.GetVisitsPagedAsync(pageNumber, pageSize, patientId, fromDate, toDate));
        }

        [HttpGet("{visitId}")]
        public async Task<IActionResult> GetById(int visitId)
        {
            var visit = await _visitService.GetVisitByIdAsync(visitId);
            return visit == null ? NotFound("Visit not found.") : Ok(visit);
        }

        [HttpDelete("{visitId}")]
        public async Task<IActionResult> Delete(int visitId)
        {
            return await _visitService.DeleteVisitByIdAsync(visitId) ? Ok() : NotFound("Visit not found.");
        }
    }
}
