using System.IdentityModel.Tokens.Jwt;
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AttendanceManagement.Api.Controllers
{
    /// <summary>
    /// User administration from the Users screen, and the signed-in user's password change.
    /// </summary>
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class UserController : ControllerBase
    {
        private readonly IAuthService _authService;

        public UserController(IAuthService authService)
        {
            _authService = authService;
        }

        [HttpPost]
        public async Task<IActionResult> Create(DTOLoginRequest dto)
        {
            var response = await _authService.RegisterAsync(dto);
            return response == null ? Conflict("Username already exists.") : Ok(response);
        }

        [HttpGet("paged")]
        public async Task<IActionResult> GetPaged(int pageNumber, int pageSize, string? search, bool showDeleted = false, string? cardUid = null)
        {
            return Ok(await _authService.GetUsersPagedAsync(pageNumber, pageSize, search, showDeleted, cardUid));
        }

        [HttpPost("change-password")]
        public async Task<IActionResult> ChangePassword(DTOChangePasswordRequest request)
        {
            var userId = int.Parse(User.FindFirst(JwtRegisteredClaimNames.Sub)!.Value);
            var result = await _authService.ChangePasswordAsync(userId, request);
            return result.Success ? Ok(result) : BadRequest(result.Error);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            return await _authService.DeleteUserAsync(id) ? Ok() : NotFound("User not found.");
        }

        [HttpPut("{id}/revoke")]
        public async Task<IActionResult> Revoke(int id)
        {
            return await _authService.RevokeUserAsync(id) ? Ok() : NotFound("User not found.");
        }
    }
}
