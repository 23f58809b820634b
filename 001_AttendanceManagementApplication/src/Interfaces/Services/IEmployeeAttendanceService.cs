/*
 * Attendance service contract that returns DTOs.
 */
using AttendanceManagement.Application.DTOs;

namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface IEmployeeAttendanceService
    {
        /// <summary>
        /// Takes only an employee id, while the repository's add takes a full EmployeeAttendance
        /// entity.
        /// </summary>
        Task<DTOEmployeeAttendance> AddAttendanceAsync(int empId);
        Task<List<DTOEmployeeAttendance>> GetAllAttendanceAsync();
        Task<DTOEmployeeAttendance> GetAttendanceByIdAsync(int attendanceId);
        Task<bool> DeleteEmployeeAttendanceByIdAsync(int attendanceId);
    }
}
