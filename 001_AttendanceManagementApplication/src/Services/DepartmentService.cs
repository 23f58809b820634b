/*
 * Wraps the department repository for add, list, get-by-id, update and delete, passing each call
 * and its result through unchanged. A missing id shows up as a null from the get call or as
 * whatever boolean the repository returns from update and delete.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;

namespace AttendanceManagement.Application.Services;

public class DepartmentService : IDepartmentService
{
    private readonly IDepartmentRepository _departmentRepository;

    public DepartmentService(IDepartmentRepository repository)
    {
        _departmentRepository = repository;
    }

    public async Task<DTODepartment> AddDepartmentAsync(DTODepartment dtoDepartment)
    {
        return await _departmentRepository.AddDepartmentAsync(dtoDepartment);
    }

    public async Task<List<DTODepartment>> GetAllDepartmentAsync()
    {
        return await _departmentRepository.GetAllDepartmentsAsync();
    }

    public async Task<DTODepartment?> GetDepartmentByIdAsync(int id)
    {
        return await _departmentRepository.GetDepartmentByIdAsync(id);
    }

    public async Task<bool> UpdateDepartmentAsync(DTODepartment dtoDepartment)
    {
        return await _departmentRepository.UpdateDepartmentAsync(dtoDepartment);
    }

    public async Task<bool> DeleteDepartmentAsync(int id)
    {
        return await _departmentRepository.DeleteDepartmentAsync(id);
    }
}
