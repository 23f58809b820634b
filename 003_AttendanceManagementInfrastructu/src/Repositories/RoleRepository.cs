using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Domain.Entities;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure.Repositories
{
    /// <summary>
    /// Repository implementation for Role entity operations using Application Role Dtos.
    /// </summary>
    public class RoleRepository : IRoleRepository
    {
        /// <summary>
        /// Database context for data access operations.
        /// </summary>
        private readonly AppDbContext _context;

        /// <summary>
        /// AutoMapper instance for mapping between entities and DTOs.
        /// </summary>
        private readonly IMapper _mapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleRepository"/> class.
        /// </summary>
        /// <param name="context">Application database context.</param>
        /// <param name="mapper">AutoMapper instance.</param>
        public RoleRepository(AppDbContext context, IMapper mapper)
        {
            _context = context;
            _mapper = mapper;
        }

        /// <summary>
        /// Adds a new role entity to the Data Base.
        /// </summary>
        /// <param name="roleDto">The role DTO containing the data to be added.</param>
        /// <returns>The added <see cref="DTORole"/> mapped.</returns>
        public async Task<DTORole> AddRoleAsync(DTORole roleDto)
        {
            // The new entity comes from the DTO mapping, so any ID in the DTO goes into the insert
            // as it stands.
            var role = _mapper.Map<Role>(roleDto);
            await _context.Role.AddAsync(role);
            await _context.SaveChangesAsync();
            // The entity is mapped back after saving so the returned DTO carries the values the
            // database generated.
            return _mapper.Map<DTORole>(role);
        }

        /// <summary>
        /// Retrieves all role records from the database.
        /// </summary>
        /// <returns>
        /// A list of <see cref="DTORole"/> objects.
        /// </returns>
        public async Task<List<DTORole>> GetAllRoleAsync()
        {
            return await _context.Role
            .ProjectTo<DTORole>(_mapper.ConfigurationProvider)
            .ToListAsync();
        }

        /// <summary>
        /// Retrieves a role record from the database based on the specified Id.
        /// </summary>
        /// <param name="id">The Id of the role to retrieve.</param>
        /// <returns>
        /// The <see cref="DTORole"/> object if found.
        /// </returns>
        public async Task<DTORole?> GetRoleByIdAsync(int id)
        {
            // The DTO is built from the tracked entity here, while GetAllRoleAsync projects in
            // SQL; both rely on the same AutoMapper profile.
            var role = await _context.Role
            .FindAsync(id);

            return role == null ? null : _mapper.Map<DTORole>(role);
        }

        /// <summary>
        /// Updates an existing role entity in the database using the provided role Dto.
        /// </summary>
        /// <param name="roleDto">The DTO containing updated role data.</param>
        /// <returns>
        /// Returns <c>true</c> if the update was successful; otherwise, <c>false</c>.
        /// </returns>
        public async Task<bool> UpdateRoleAsync(DTORole roleDto)
        {
            var existingRole = await _context.Role
            .FirstOrDefaultAsync(r => r.ID == roleDto.ID);

            if (existingRole == null)
                return false;

            // Mapping onto the tracked entity overwrites every field the profile maps, including
            // with nulls from the DTO.
            _mapper.Map(roleDto, existingRole);
            await _context.SaveChangesAsync();

            return true;
        }

        /// <summary>
        /// Deletes a role entity from the database by its unique identifier.
        /// </summary>
        /// <param name="id">The unique identifier of the role to delete.</param>
        /// <returns>
        /// Returns <c>true</c> if the deletion was successful; otherwise, <c>false</c>.
        /// </returns>
        public async Task<bool> DeleteRoleAsync(int id)
        {
            var role = await _context.Role.FindAsync(id);
            if (role == null)
                return false;

            // This is a hard delete, unlike the soft delete used for visits, and it can fail if
            // other rows still reference the role.
            _context.Role.Remove(role);
            await _context.SaveChangesAsync();

            return true;
        }
    }
}
