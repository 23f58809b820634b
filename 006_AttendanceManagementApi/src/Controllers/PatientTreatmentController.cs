using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AttendanceManagement.Api.Controllers
{
    /// <summary>
    /// Visit treatments from multipart forms; uploaded X-ray and prescription files are saved under
    /// the UploadFolder setting and their stored names go into MapXray / MapPrescription.
    /// </summary>
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class PatientTreatmentController : ControllerBase
    {
        private readonly IPatientTreatmentService _treatmentService;
        private readonly string _uploadFolder;

        public PatientTreatmentController(IPatientTreatmentService treatmentService, IConfiguration configuration, IWebHostEnvironment environment)
        {
            _treatmentService = treatmentService;
            _uploadFolder = Path.Combine(environment.ContentRootPath, configuration["UploadFolder"]!);
        }

        [HttpPost]
        public async Task<IActionResult> Create([FromForm] CreatePatientTreatmentFormDto form)
        {
            var dto = new PatientTreatmentResponseDto
            {
                PatientVisitId = form.PatientVisitId,
                DoctorComment = form.DoctorComment,
                PatientFeedback = form.PatientFeedback,
                Allergies = form.Allergies,
                MapXray = await SaveFileAsync(form.XrayFile),
                MapPrescription = await SaveFileAsync(form.PrescriptionFile) ?? form.MapPrescription,
                Treatments = form.Treatments,
                TotalAmount = form.TotalAmount,
                ReceivedAmount = form.ReceivedAmount,
                PatientTreatmentId = form.PatientTreatmentId,
                CloseTreatment = form.CloseTreatment
            };
            try
            {
                return Ok(await _treatmentService.CreateTreatmentAsync(dto));
            }
            catch (ArgumentException ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// With no new file, the Existing…FileNames value is kept.
        /// </summary>
        [HttpPut("{id}")]
        public async Task<IActionResult> Update(int id, [FromForm] UpdatePatientTreatmentFormDto form)
        {
            var dto = new PatientTreatmentResponseDto
            {
                Id = id,
                PatientVisitId = form.PatientVisitId,
                DoctorComment = form.DoctorComment,
                PatientFeedback = form.PatientFeedback,
                Allergies = form.Allergies,
                MapXray = await SaveFileAsync(form.XrayFile) ?? form.ExistingXrayFileNames,
                MapPrescription = await SaveFileAsync(form.PrescriptionFile) ?? form.ExistingPrescriptionFileNames,
                Treatments = form.Treatments,
                TotalAmount = form.TotalAmount,
                ReceivedAmount = form.ReceivedAmount,
                PatientTreatmentId = form.PatientTreatmentId,
                CloseTreatment = form.CloseTreatment
            };
            return await _treatmentService.UpdateTreatmentAsync(id, dto) ? Ok() : NotFound("Treatment not found.");
        }

        [HttpGet]
        public async Task<IActionResult> GetAll() => Ok(await _treatmentService.GetAllTreatmentsAsync());

        [HttpGet("{id}")]
        public async Task<IActionResult> GetById(int id)
        {
            var treatment = await _treatmentService.GetTreatmentByIdAsync(id);
            return treatment == null ? NotFound("Treatment not found.") : Ok(treatment);
        }

        /// <summary>
        /// Saves an upload under a new unique name (keeping its extension) and returns that name;
        /// null when no file was sent.
        /// </summary>
        private async Task<string?> SaveFileAsync(IFormFile? file)
        {
            if (file == null) return null;
            Directory.CreateDirectory(_uploadFolder);
            var storedName = $"{Guid.NewGuid():N}{Path.GetExtension(file.FileName)}";
            await using var stream = System.IO.File.Create(Path.Combine(_uploadFolder, storedName));
            await file.CopyToAsync(stream);
            return storedName;
        }
    }
}
