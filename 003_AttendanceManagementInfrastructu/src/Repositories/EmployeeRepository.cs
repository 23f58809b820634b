/*
 * Persists employee master data through the EF Core context and saves straight after each add,
 * update or delete. Adding builds a fresh entity from a DTO. Listing returns new, untracked copies
 * holding only the id, name, phone and email. Lookup by id returns the context's own instance, or
 * null.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure.Repositories
{
    public class EmployeeRepository : IEmployeeRepository
    {
        private readonly AppDbContext _context;

        public EmployeeRepository(AppDbContext context)
        {
            _context = context;
        }

        public async Task<EmployeeMasterData> AddEmployeeAsync(EmployeeMasterDataDTO employeeDto)
        {
            // Only name, phone and email come from the DTO; EmpId is left unset here.
            var employee = new EmployeeMasterData
            {
                EmpName = employeeDto.EmpName,
                PhoneNumber = employeeDto.PhoneNumber,
                Email = employeeDto.Email
            };

            await _context.EmployeeMasterData.AddAsync(employee);
            await _context.SaveChangesAsync();

            return employee;
        }

        public async Task<List<EmployeeMasterData>> GetAllEmployeesAsync()
        {
            var employees = await _context.EmployeeMasterData.ToListAsync();
            // These copies are not tracked, so edits to them change nothing in the database unless
            // they are passed to UpdateEmployeeAsync, which attaches them through Update.
            var copies = new List<EmployeeMasterData>();
            foreach (var e in employees)
            {
                copies.Add(new EmployeeMasterData
                {
                    EmpId = e.EmpId,
                    EmpName = e.EmpName,
                    PhoneNumber = e.PhoneNumber,
                    Email = e.Email
                   
                });
            }

            return copies;
        }

        public async Task<EmployeeMasterData?> GetEmployeeByIdAsync(int empId)
        {
            // The instance may come from the context's tracked entities without a database query.
            return await _context.EmployeeMasterData.FindAsync(empId);
        }

        public async Task UpdateEmployeeAsync(EmployeeMasterData employee)
        {
            _context.EmployeeMasterData.Update(employee);
            await _context.SaveChangesAsync();
        }
        public async Task<bool> DeleteEmployeeAsync(int id)
        {
            var employee = await _context.EmployeeMasterData.FindAsync(id);
            // An unknown id returns false without saving anything.
            if (employee == null) return false;

            _context.EmployeeMasterData.Remove(employee);
            await _context.SaveChangesAsync();
            return true;
        }

    }
}
