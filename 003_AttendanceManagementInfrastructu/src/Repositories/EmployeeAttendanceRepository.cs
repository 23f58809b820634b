/*
 * Stores and reads employee attendance records through an Entity Framework Core context, saving at
 * once after each add, update or delete. Reading all records or one by id also loads the related
 * employee. The lookup by employee and date and the date-range query return records without it.
 */
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure.Repositories
{
    public class EmployeeAttendanceRepository : IEmployeeAttendanceRepository
    {
        
        private readonly AppDbContext _context;

        public EmployeeAttendanceRepository(AppDbContext context)
        {
            _context = context;
        }

        public async Task<EmployeeAttendance> AddAttendanceAsync(EmployeeAttendance attendance)
        {
            await _context.EmployeeAttendance.AddAsync(attendance);
            await _context.SaveChangesAsync();

            // The caller's own instance is returned, so any values the save writes back to the
            // tracked entity can be read on it.
            return attendance; 
        }

        public async Task<List<EmployeeAttendance>> GetAllAttendanceAsync()
        {
            return await _context.EmployeeAttendance
                .Include(a => a.Employee)
                .ToListAsync();
        }

        public async Task<EmployeeAttendance> GetAttendanceByIdAsync(int attendanceId)
        {
            return await _context.EmployeeAttendance
                .Include(a => a.Employee)
                .FirstOrDefaultAsync(a => a.Id == attendanceId);
        }

        public async Task<bool> DeleteEmployeeAttendanceByIdAsync(int attendanceId)
        {
            // FindAsync checks entities the context already tracks before it queries by primary
            // key.
            var attendance = await _context.EmployeeAttendance.FindAsync(attendanceId);

            if (attendance == null) 
                return false; 

            _context.EmployeeAttendance.Remove(attendance);
            await _context.SaveChangesAsync();
            return true;
        }

        public async Task UpdateAttendanceAsync(EmployeeAttendance attendance)
        {
            // Update marks the entity as modified, so the save writes all its columns, not only
            // the changed ones.
            _context.EmployeeAttendance.Update(attendance);
            await _context.SaveChangesAsync();
        }

        public async Task<EmployeeAttendance?> GetTodayAttendanceAsync(int empId, DateOnly date)
        {
            return await _context.EmployeeAttendance
                .FirstOrDefaultAsync(a => a.EmpId == empId && a.Date == date);
        }

        public async Task<List<EmployeeAttendance>> GetByDateRangeAsync(DateOnly startDate, DateOnly endDate)
        {
            return await _context.EmployeeAttendance
                .Where(a => a.Date >= startDate && a.Date <= endDate)
                .ToListAsync();
        }
    }
}
