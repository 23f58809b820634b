/*
 * Thin service over IRoleRepository for role create, list, get-by-id, update and delete. Every
 * method awaits the matching repository call and returns its result unchanged. Each method works
 * with DTORole directly, so any conversion to role entities happens beyond this class.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;

namespace AttendanceManagement.Application.Services;

public class RoleService : IRoleService
{
    private readonly IRoleRepository _roleRepository;
    public RoleService(IRoleRepository repository)
    {
        _roleRepository = repository;
    }

    public async Task<DTORole> AddRoleAsync(DTORole roleDto)
    {
        return await _roleRepository.AddRoleAsync(roleDto);
    }

    public async Task<List<DTORole>> GetAllRoleAsync()
    {
        return await _roleRepository.GetAllRoleAsync();
    }

    public async Task<DTORole?> GetRoleByIdAsync(int id)
    {
        return await _roleRepository.GetRoleByIdAsync(id);
    }

    public async Task<bool> UpdateRoleAsync(DTORole roleDto)
    {
        return await _roleRepository.UpdateRoleAsync(roleDto);
    }

    public async Task<bool> DeleteRoleAsync(int id)
    {
        return await _roleRepository.DeleteRoleAsync(id);
    }
}
