/*
 * Stores and queries login accounts through AppDbContext and AutoMapper. Registration hashes the
 * password and five random security keys with BCrypt and returns the plain keys only in its
 * response. A key later proves ownership for one password change and is then dropped from the
 * stored list. Deletion is soft through the IsDeleted flag, and RevokeUserAsync clears it again.
 * Active-user lookups skip flagged rows, and the paged list returns either active or deleted rows.
 */
using System.Security.Cryptography;
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Domain.Entities;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure.Repositories
{
    /// <summary>
    /// Repository implementation for users: passwords and security keys are kept only as BCrypt hashes.
    /// </summary>
    public class AuthRepository : IAuthRepository
    {
        /// <summary>
        /// The number of keys issued at registration, and so the most password changes possible
        /// without an administrator.
        /// </summary>
        private const int SecurityKeyCount = 5;
        private readonly AppDbContext _context;
        private readonly IMapper _mapper;

        public AuthRepository(AppDbContext context, IMapper mapper)
        {
            _context = context;
            _mapper = mapper;
        }

        /// <summary>
        /// Deleted users are not found, so they cannot log in.
        /// </summary>
        public async Task<DTOUser> GetByUsernameAsync(string username)
        {
            // FirstOrDefaultAsync gives null when no active user has this name. The ! only
            // silences the nullable warning, so callers still receive null.
            return (await _context.User
                .Where(u => u.Username == username && !u.IsDeleted)
                .ProjectTo<DTOUser>(_mapper.ConfigurationProvider)
                .FirstOrDefaultAsync())!;
        }

        /// <summary>
        /// Stores the password hash and, when RoleId is above zero, the role; the plain security
        /// keys are returned once and only their hashes are kept.
        /// </summary>
        public async Task<DTORegisterResponse> AddUserAsync(DTOLoginRequest dto)
        {
            var user = _mapper.Map<User>(dto);
            user.PasswordHash = BCrypt.Net.BCrypt.HashPassword(dto.PasswordHash);
            // A RoleId of zero or less is stored as null, meaning no role.
            user.RoleId = dto.RoleId > 0 ? dto.RoleId : null;
            user.CreatedDate = DateTime.UtcNow;

            // Each key is 8 random bytes shown as 16 upper-case hex characters.
            var keys = Enumerable.Range(0, SecurityKeyCount)
                .Select(_ => Convert.ToHexString(RandomNumberGenerator.GetBytes(8)))
                .ToList();
            // BCrypt hashes never contain a newline, so splitting on '\n' recovers them exactly.
            user.SecurityKeyHashes = string.Join("\n", keys.Select(k => BCrypt.Net.BCrypt.HashPassword(k)));

            await _context.User.AddAsync(user);
            await _context.SaveChangesAsync();
            // SaveChangesAsync has filled user.Id from the database by this point.
            return new DTORegisterResponse { UserId = user.Id, SecurityKeys = keys };
        }

        public async Task<(List<UserListItemDto> Users, int TotalCount)> GetUsersPagedAsync(int pageNumber, int pageSize, string? search, bool showDeleted = false)
        {
            // As for patients, showDeleted returns only deleted rows.
            var query = _context.User.AsNoTracking()
                .Where(u => showDeleted ? u.IsDeleted : !u.IsDeleted);

            if (!string.IsNullOrWhiteSpace(search))
            {
                var searchText = search.Trim();
                query = query.Where(u => u.Username.Contains(searchText));
            }

            // The count is taken before Skip and Take, so it covers every match and not just this
            // page.
            var totalCount = await query.CountAsync();
            // For example, page 3 with pageSize 20 skips 40 rows and returns rows 41 to 60 in Id
            // order.
            var users = await query
                .OrderBy(u => u.Id)
                .Skip((pageNumber - 1) * pageSize)
                .Take(pageSize)
                .Select(u => new UserListItemDto
                {
                    Id = u.Id,
                    Username = u.Username,
                    CardUid = u.CardUid,
                    RoleId = u.RoleId,
                    RoleName = u.Role != null ? u.Role.Name : null
                })
                .ToListAsync();
            return (users, totalCount);
        }

        /// <summary>
        /// The Role is loaded with the user, so callers can read it without a second query. The
        /// result is null when no user has this UID.
        /// </summary>
        public async Task<User?> GetUserByCardUidWithRoleAsync(string cardUid)
        {
            return await _context.User
                .Include(u => u.Role)
                .FirstOrDefaultAsync(u => u.CardUid == cardUid);
        }

        /// <summary>
        /// The matching key is removed, so each key changes the password once.
        /// </summary>
        public async Task<int?> ChangePasswordWithSecurityKeyAsync(int userId, string securityKey, string newPassword)
        {
            // Returns null when the user is missing or deleted, has no keys left, or the key
            // matches none.
            var user = await _context.User.FirstOrDefaultAsync(u => u.Id == userId && !u.IsDeleted);
            if (user == null || string.IsNullOrEmpty(user.SecurityKeyHashes))
                return null;

            var hashes = user.SecurityKeyHashes.Split('\n').ToList();
            // Each stored hash is verified in turn until one matches, so the cost grows with the
            // number of keys left.
            var used = hashes.FirstOrDefault(h => BCrypt.Net.BCrypt.Verify(securityKey, h));
            if (used == null)
                return null;

            hashes.Remove(used);
            user.SecurityKeyHashes = string.Join("\n", hashes);
            user.PasswordHash = BCrypt.Net.BCrypt.HashPassword(newPassword);
            user.UpdatedDate = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            // The number of keys left, for example 4 after the first use of 5. After the last key
            // is used the stored value becomes "", and later calls return null.
            return hashes.Count;
        }

        /// <summary>
        /// This is a soft delete: the row stays but is hidden from GetByUsernameAsync, so the user
        /// can no longer log in.
        /// </summary>
        public async Task<bool> DeleteUserAsync(int id)
        {
            var user = await _context.User.FindAsync(id);
            if (user == null)
                return false;

            user.IsDeleted = true;
            await _context.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// Clears the deleted flag, so the user can log in again. It returns false only when no row
        /// has this id.
        /// </summary>
        public async Task<bool> RevokeUserAsync(int id)
        {
            var user = await _context.User.FindAsync(id);
            if (user == null)
                return false;

            user.IsDeleted = false;
            await _context.SaveChangesAsync();
            return true;
        }
    }
}
