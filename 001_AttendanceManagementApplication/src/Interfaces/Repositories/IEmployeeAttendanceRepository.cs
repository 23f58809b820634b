/*
 * Attendance persistence contract working on EmployeeAttendance entities rather than DTOs.
 */
using AttendanceManagement.Domain.Entities;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    public interface IEmployeeAttendanceRepository
    {
        Task<EmployeeAttendance> AddAttendanceAsync(EmployeeAttendance attendance);
        Task<List<EmployeeAttendance>> GetAllAttendanceAsync();
        Task<EmployeeAttendance> GetAttendanceByIdAsync(int attendanceId);
        Task<bool> DeleteEmployeeAttendanceByIdAsync(int attendanceId);
        /// <summary>
        /// Returns no value, unlike the delete, so callers get no success flag from an update.
        /// </summary>
        Task UpdateAttendanceAsync(EmployeeAttendance attendance);
        /// <summary>
        /// Returns a nullable entity for the given employee and date, so callers must handle null.
        /// </summary>
        Task<EmployeeAttendance?> GetTodayAttendanceAsync(int empId, DateOnly date);
        Task<List<EmployeeAttendance>> GetByDateRangeAsync(DateOnly startDate, DateOnly endDate);
    }
}
