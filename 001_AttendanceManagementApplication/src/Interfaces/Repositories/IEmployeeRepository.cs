/*
 * Employee persistence contract; adds take a DTO while reads and updates use EmployeeMasterData
 * entities.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Domain.Entities;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    public interface IEmployeeRepository
    {
        Task<EmployeeMasterData> AddEmployeeAsync(EmployeeMasterDataDTO employeeDto);
        Task<List<EmployeeMasterData>> GetAllEmployeesAsync();
        Task<EmployeeMasterData> GetEmployeeByIdAsync(int empId);
        /// <summary>
        /// Update returns nothing, while delete reports a bool outcome.
        /// </summary>
        Task UpdateEmployeeAsync(EmployeeMasterData employee);
        Task<bool> DeleteEmployeeAsync(int id);
    }
}
