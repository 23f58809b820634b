/*
 * Exposes login and registration as POST actions. Each passes the request DTO to the auth service
 * and turns a null result into an error status: 401 for login and 409 for registration.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Services;
using Microsoft.AspNetCore.Mvc;

namespace AttendanceManagement.Api.Controllers
{
    /// <summary>
    /// Login and sign-up; both are open, since the caller has no token yet.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    public class AuthController : ControllerBase
    {
        /// <summary>
        /// Injected through the constructor and used by both actions.
        /// </summary>
        private readonly IAuthService _authService;

        public AuthController(IAuthService authService)
        {
            _authService = authService;
        }

        [HttpPost("login")]
        public async Task<IActionResult> Login(DTOLoginRequest dto)
        {
            var response = await _authService.LoginAsync(dto);
            // A null result from the service becomes a 401 with a fixed message that does not say
            // which field was wrong.
            return response == null ? Unauthorized("Invalid username or password.") : Ok(response);
        }

        [HttpPost("register")]
        public async Task<IActionResult> Register(DTOLoginRequest dto)
        {
            // Registration takes the same request DTO as login.
            var response = await _authService.RegisterAsync(dto);
            // A null result is reported as a 409 with the duplicate-username message.
            return response == null ? Conflict("Username already exists.") : Ok(response);
        }
    }
}
