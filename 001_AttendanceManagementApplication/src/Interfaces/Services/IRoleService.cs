/*
 * Declares asynchronous role operations over DTORole: add, list, fetch by id, update and delete,
 * with update and delete returning a bool outcome.
 */
using AttendanceManagement.Application.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface IRoleService
    {
        Task<DTORole> AddRoleAsync(DTORole roleDto);
        Task<List<DTORole>> GetAllRoleAsync();
        Task<DTORole> GetRoleByIdAsync(int roleID);
        Task<bool> UpdateRoleAsync(DTORole roleDto);
        Task<bool> DeleteRoleAsync(int id);
    }
}
