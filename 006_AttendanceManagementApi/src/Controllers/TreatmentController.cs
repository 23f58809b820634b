using AttendanceManagement.Application.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AttendanceManagement.Api.Controllers
{
    /// <summary>
    /// The treatment catalogue, read only.
    /// </summary>
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class TreatmentController : ControllerBase
    {
        private readonly ITreatmentMasterDataService _treatmentService;

        public TreatmentController(ITreatmentMasterDataService treatmentService)
        {
            _treatmentService = treatmentService;
        }

        [HttpGet]
        public async Task<IActionResult> GetAll() => Ok(await _treatmentService.GetAllAsync());
    }
}
