/*
 * Handles user sign-in, registration, user listing, deletion, revocation and password change on
 * top of an auth repository. Login checks the password with BCrypt and, on success, builds a
 * signed JWT from the Jwt settings in configuration. The user listing either finds a single user
 * by card UID or falls back to the repository's paged search.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using BCrypt.Net;

namespace AttendanceManagement.Application.Services;
public class AuthService : IAuthService
{
    private readonly IAuthRepository _authRepository;
    private readonly IConfiguration _configuration;

    public AuthService(IAuthRepository authRepository, IConfiguration configuration)
    {
        _authRepository = authRepository;
        _configuration = configuration;
    }

    /// <summary>
    /// Returns null both for an unknown username and for a failed password check, so the caller
    /// cannot tell the two apart.
    /// </summary>
    public async Task<DTOLoginResponse?> LoginAsync(DTOLoginRequest dto)
    {
        var user = await _authRepository.GetByUsernameAsync(dto.Username);
        if (user == null) return null;

        // Verifies the request's PasswordHash value against the stored BCrypt hash.
        var isValid = BCrypt.Net.BCrypt.Verify(dto.PasswordHash, user.PasswordHash);
        if (!isValid) return null;

        // The subject claim carries the user id, and a new GUID is used as the token id, so every
        // issued token gets a distinct jti.
        var claims = new[]
        {
            new Claim(JwtRegisteredClaimNames.Sub, user.Id.ToString()),
            new Claim(JwtRegisteredClaimNames.UniqueName, user.Username),
            new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString())
        };

        // The signing key is the UTF-8 bytes of Jwt:Key; the null-forgiving operator only silences
        // the compiler, and a missing setting makes GetBytes throw.
        var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_configuration["Jwt:Key"]!));
        var creds = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);

        // Expiry is computed in UTC from Jwt:ExpireMinutes; with "60" and a login at 10:00 UTC it
        // is 11:00 UTC. The same value goes into the token and into the response, so both match.
        var expiry = DateTime.UtcNow.AddMinutes(double.Parse(_configuration["Jwt:ExpireMinutes"]!));
        var token = new JwtSecurityToken(
            issuer: _configuration["Jwt:Issuer"],
            audience: _configuration["Jwt:Audience"],
            claims: claims,
            expires: expiry,
            signingCredentials: creds
        );

        return new DTOLoginResponse
        {
            AccessToken = new JwtSecurityTokenHandler().WriteToken(token),
            Expiration = expiry,
            UserId = user.Id,
            Username = user.Username,
            Role = user.Role
        };
    }

    /// <summary>
    /// Returns null when the username already exists; otherwise the repository creates the user
    /// from the login request.
    /// </summary>
    public async Task<DTORegisterResponse?> RegisterAsync(DTOLoginRequest dto)
    {
        var existingUser = await _authRepository.GetByUsernameAsync(dto.Username);
        if (existingUser != null) return null;

        return await _authRepository.AddUserAsync(dto);
    }

    /// <summary>
    /// A non-blank cardUid takes precedence and ignores pageNumber, pageSize and search, giving at
    /// most one user.
    /// </summary>
    public async Task<DTOPagedUserResult> GetUsersPagedAsync(int pageNumber, int pageSize, string? search, bool showDeleted = false, string? cardUid = null)
    {
        if (!string.IsNullOrWhiteSpace(cardUid))
        {
            var user = await _authRepository.GetUserByCardUidWithRoleAsync(cardUid.Trim());
            if (user is null)
                return new DTOPagedUserResult { Users = new List<UserListItemDto>(), TotalCount = 0 };
            // With showDeleted true only a deleted user matches, and with false only a live one; a
            // deleted user looked up with showDeleted false yields an empty result with TotalCount
            // 0.
            var matchesDeleted = showDeleted ? user.IsDeleted : !user.IsDeleted;
            if (!matchesDeleted)
                return new DTOPagedUserResult { Users = new List<UserListItemDto>(), TotalCount = 0 };
            return new DTOPagedUserResult
            {
                Users = new List<UserListItemDto>
                {
                    new UserListItemDto
                    {
                        Id = user.Id,
                        Username = user.Username,
                        CardUid = user.CardUid,
                        RoleId = user.RoleId,
                        RoleName = user.Role?.Name
                    }
                },
                TotalCount = 1
            };
        }

        var (users, totalCount) = await _authRepository.GetUsersPagedAsync(pageNumber, pageSize, search, showDeleted);
        return new DTOPagedUserResult { Users = users, TotalCount = totalCount };
    }

    public async Task<bool> DeleteUserAsync(int id)
    {
        return await _authRepository.DeleteUserAsync(id);
    }

    public async Task<bool> RevokeUserAsync(int id)
    {
        return await _authRepository.RevokeUserAsync(id);
    }

    /// <summary>
    /// Checks run in order and the first one that fails sets the error message; the repository is
    /// reached only when all of them pass.
    /// </summary>
    public async Task<DTOChangePasswordResult> ChangePasswordAsync(int userId, DTOChangePasswordRequest request)
    {
        if (request == null)
            return new DTOChangePasswordResult { Success = false, Error = "Request is required." };
        if (string.IsNullOrWhiteSpace(request.SecurityKey))
            return new DTOChangePasswordResult { Success = false, Error = "Security key is required." };
        if (string.IsNullOrWhiteSpace(request.NewPassword) || string.IsNullOrWhiteSpace(request.ConfirmPassword))
            return new DTOChangePasswordResult { Success = false, Error = "Password is required." };
        // The comparison is ordinal and case-sensitive, so "Abc" and "abc" count as different.
        if (!string.Equals(request.NewPassword, request.ConfirmPassword, StringComparison.Ordinal))
            return new DTOChangePasswordResult { Success = false, Error = "New password and confirm password must be the same." };

        // Only the security key is trimmed, while the new password is passed as entered; a null
        // return means the key was rejected, and any other value is the number of keys left.
        var remainingKeysCount = await _authRepository.ChangePasswordWithSecurityKeyAsync(userId, request.SecurityKey.Trim(), request.NewPassword);
        if (remainingKeysCount == null)
            return new DTOChangePasswordResult { Success = false, Error = "Invalid or expired security key." };

        return new DTOChangePasswordResult { Success = true, RemainingKeysCount = remainingKeysCount.Value };
    }
}
