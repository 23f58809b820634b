/*
 * Department persistence contract: add, list, get by id, update and delete.
 */
using AttendanceManagement.Application.DTOs;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    public interface IDepartmentRepository
    {
        Task<DTODepartment> AddDepartmentAsync(DTODepartment dtoDepartment);
        Task<List<DTODepartment>> GetAllDepartmentsAsync();
        Task<DTODepartment> GetDepartmentByIdAsync(int ID);
        /// <summary>
        /// Update and delete return a bool outcome, while add returns a department DTO.
        /// </summary>
        Task<bool> UpdateDepartmentAsync(DTODepartment departmentDto);
        Task<bool> DeleteDepartmentAsync(int id);
    }
}
