/*
 * Employee service contract working in EmployeeMasterDataDTO, unlike the repository's entities.
 */
using AttendanceManagement.Application.DTOs;
#nullable disable
namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface IEmployeeService
    {
        Task<EmployeeMasterDataDTO> AddEmployeeAsync(EmployeeMasterDataDTO employeeDto);
        /// <summary>
        /// cardUid is optional and defaults to null.
        /// </summary>
        Task<List<EmployeeMasterDataDTO>> GetAllEmployeeAsync(string? cardUid = null);
        Task<EmployeeMasterDataDTO> GetEmployeeByIdAsync(int id);
        /// <summary>
        /// Returns a bool, whereas the repository's update returns nothing.
        /// </summary>
        Task<bool> UpdateEmployeeAsync(EmployeeMasterDataDTO employeeDto);
        Task<bool> DeleteEmployeeAsync(int id);
    }
}
