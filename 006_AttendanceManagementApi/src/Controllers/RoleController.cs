using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AttendanceManagement.Api.Controllers
{
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class RoleController : ControllerBase
    {
        private readonly IRoleService _roleService;

        public RoleController(IRoleService roleService)
        {
            _roleService = roleService;
        }

        [HttpGet]
        public async Task<IActionResult> GetAll() => Ok(await _roleService.GetAllRoleAsync());

        [HttpGet("{id}")]
        public async Task<IActionResult> GetById(int id)
        {
            var role = await _roleService.GetRoleByIdAsync(id);
            return role == null ? NotFound("Role not found.") : Ok(role);
        }

        [HttpPost]
        public async Task<IActionResult> Add(DTORole role) => Ok(await _roleService.AddRoleAsync(role));

        [HttpPut]
        public async Task<IActionResult> Update(DTORole role)
        {
            return await _roleService.UpdateRoleAsync(role) ? Ok() : NotFound("Role not found.");
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            return await _roleService.DeleteRoleAsync(id) ? Ok() : NotFound("Role not found.");
        }
    }
}
