/*
 * Department service contract matching the repository's operations; only the list method's name
 * differs, GetAllDepartmentAsync.
 */
using AttendanceManagement.Application.DTOs;

namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface IDepartmentService
    {
        Task<DTODepartment> AddDepartmentAsync(DTODepartment departmentDto);
        Task<List<DTODepartment>> GetAllDepartmentAsync();
        Task<DTODepartment> GetDepartmentByIdAsync(int id);
        Task<bool> UpdateDepartmentAsync(DTODepartment departmentDto);
        Task<bool> DeleteDepartmentAsync(int id);
    }
}
