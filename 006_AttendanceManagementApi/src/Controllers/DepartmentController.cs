using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Services;
using Microsoft.AspNetCore.Mvc;

namespace AttendanceManagement.Api.Controllers
{
    /// <summary>
    /// Departments; open, since the Departments screen sends no token.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    public class DepartmentController : ControllerBase
    {
        private readonly IDepartmentService _departmentService;

        public DepartmentController(IDepartmentService departmentService)
        {
            _departmentService = departmentService;
        }

        [HttpGet]
        public async Task<IActionResult> GetAll() => Ok(await _departmentService.GetAllDepartmentAsync());

        [HttpGet("{id}")]
        public async Task<IActionResult> GetById(int id)
        {
            var department = await _departmentService.GetDepartmentByIdAsync(id);
            return department == null ? NotFound("Department not found.") : Ok(department);
        }

        [HttpPost]
        public async Task<IActionResult> Add(DTODepartment department) => Ok(await _departmentService.AddDepartmentAsync(department));

        [HttpPut]
        public async Task<IActionResult> Update(DTODepartment department)
        {
            return await _departmentService.UpdateDepartmentAsync(department) ? Ok() : NotFound("Department not found.");
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            return await _departmentService.DeleteDepartmentAsync(id) ? Ok() : NotFound("Department not found.");
        }
    }
}
