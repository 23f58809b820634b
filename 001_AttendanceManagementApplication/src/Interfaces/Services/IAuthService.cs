/*
 * Service contract for login, registration, user listing, password change and user delete or
 * revoke.
 */
using AttendanceManagement.Application.DTOs;
#nullable disable
namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface IAuthService
    {
        Task<DTOLoginResponse> LoginAsync(DTOLoginRequest dto);
        Task<DTORegisterResponse> RegisterAsync(DTOLoginRequest dto);
        /// <summary>
        /// Adds an optional cardUid filter on top of the repository's paging, search and
        /// showDeleted parameters.
        /// </summary>
        Task<DTOPagedUserResult> GetUsersPagedAsync(int pageNumber, int pageSize, string? search, bool showDeleted = false, string? cardUid = null);
        Task<DTOChangePasswordResult> ChangePasswordAsync(int userId, DTOChangePasswordRequest request);
        Task<bool> DeleteUserAsync(int id);
        Task<bool> RevokeUserAsync(int id);

    }
}
