using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Domain.Entities;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    /// <summary>
    /// User store used by the auth service; lookups return DTOs except the card lookup.
    /// </summary>
    public interface IAuthRepository
    {
        Task<DTOUser> GetByUsernameAsync(string username);
        Task<DTORegisterResponse> AddUserAsync(DTOLoginRequest dto);
        /// <summary>
        /// When showDeleted is false, deleted users are left out of the results.
        /// </summary>
        Task<(List<UserListItemDto> Users, int TotalCount)> GetUsersPagedAsync(int pageNumber, int pageSize, string? search, bool showDeleted = false);
        /// <summary>Get user by NFC card UID (with Role loaded).</summary>
        Task<User?> GetUserByCardUidWithRoleAsync(string cardUid);
        /// <summary>Updates password only when a valid unused security key exists; marks that key as used. Returns remaining unused key count, or null if invalid.</summary>
        Task<int?> ChangePasswordWithSecurityKeyAsync(int userId, string securityKey, string newPassword);
        /// <summary>
        /// Delete and revoke are separate operations; each returns false when nothing was changed.
        /// </summary>
        Task<bool> DeleteUserAsync(int id);
        Task<bool> RevokeUserAsync(int id);
    }
}
