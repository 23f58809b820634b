using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AttendanceManagement.Api.Controllers
{
    /// <summary>
    /// Employee master data; a card UID in the query narrows the list to that card's employee.
    /// </summary>
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class EmployeeController : ControllerBase
    {
        private readonly IEmployeeService _employeeService;

        public EmployeeController(IEmployeeService employeeService)
        {
            _employeeService = employeeService;
        }

        [HttpGet]
        public async Task<IActionResult> GetAll(string? cardUid) => Ok(await _employeeService.GetAllEmployeeAsync(cardUid));

        [HttpGet("{id}")]
        public async Task<IActionResult> GetById(int id)
        {
            var employee = await _employeeService.GetEmployeeByIdAsync(id);
            return employee == null ? NotFound("Employee not found.") : Ok(employee);
        }

        [HttpPost]
        public async Task<IActionResult> Add(EmployeeMasterDataDTO employee) => Ok(await _employeeService.AddEmployeeAsync(employee));

        [HttpPut]
        public async Task<IActionResult> Update(EmployeeMasterDataDTO employee)
        {
            return await _employeeService.UpdateEmployeeAsync(employee) ? Ok() : NotFound("Employee not found.");
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            return await _employeeService.DeleteEmployeeAsync(id) ? Ok() : NotFound("Employee not found.");
        }
    }
}
