/*
 * Role persistence contract with the same shape as IDepartmentRepository: add, list, get by id,
 * update and delete.
 */
using AttendanceManagement.Application.DTOs;
#nullable disable
namespace AttendanceManagement.Application.Interfaces.Repositories
{
    public interface IRoleRepository
    {
        Task<DTORole> AddRoleAsync(DTORole roleDto);
        Task<List<DTORole>> GetAllRoleAsync();
        Task<DTORole> GetRoleByIdAsync(int ID);
        Task<bool> UpdateRoleAsync(DTORole roleDto);
        Task<bool> DeleteRoleAsync(int id);
    }
}
