/*
 * Manages employee master data and attaches each employee's NFC card UID when one is mapped.
 * Listing either resolves a single employee through a card UID or loads all employees and fetches
 * their card UIDs in one batch by employee id. Updates load the stored entity, copy the editable
 * fields onto it and save it back.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;
using AttendanceManagement.Domain.Entities;

namespace AttendanceManagement.Application.Services;

public class EmployeeService : IEmployeeService
{
    private readonly IEmployeeRepository _employeeRepository;
    private readonly INfcCardMappingRepository _nfcCardMappingRepository;

    public EmployeeService(IEmployeeRepository repository, INfcCardMappingRepository nfcCardMappingRepository)
    {
        _employeeRepository = repository;
        _nfcCardMappingRepository = nfcCardMappingRepository;
    }

    /// <summary>
    /// The returned DTO carries only id, name, phone and email, so CardId is left unset.
    /// </summary>
    public async Task<EmployeeMasterDataDTO> AddEmployeeAsync(EmployeeMasterDataDTO employeeDto)
    {
        var employee = await _employeeRepository.AddEmployeeAsync(employeeDto);
        // Map Domain entity → DTO
        return new EmployeeMasterDataDTO
        {
            EmpId = employee.EmpId,
            EmpName = employee.EmpName,
            PhoneNumber = employee.PhoneNumber,
            Email = employee.Email
        };
    }

    /// <summary>
    /// With a card UID the list has at most one entry; it is empty when the card is unmapped or its
    /// employee is missing.
    /// </summary>
    public async Task<List<EmployeeMasterDataDTO>> GetAllEmployeeAsync(string? cardUid = null)
    {
        // Look up by card UID when provided
        if (!string.IsNullOrWhiteSpace(cardUid))
        {
            var mapping = await _nfcCardMappingRepository.GetByUidAsync(cardUid.Trim());
            if (mapping == null)
                return new List<EmployeeMasterDataDTO>();
            var empById = await _employeeRepository.GetEmployeeByIdAsync(mapping.EmpId);
            if (empById == null)
                return new List<EmployeeMasterDataDTO>();
            return new List<EmployeeMasterDataDTO>
            {
                new EmployeeMasterDataDTO
                {
                    EmpId = empById.EmpId,
                    EmpName = empById.EmpName,
                    PhoneNumber = empById.PhoneNumber,
                    Email = empById.Email,
                    CardId = mapping.Uid
                }
            };
        }

        var allEmployees = await _employeeRepository.GetAllEmployeesAsync();
        var allEmployeeData = new List<EmployeeMasterDataDTO>();
        if (allEmployees != null && allEmployees.Count > 0)
        {
            var empIds = allEmployees.Select(e => e.EmpId).ToList();
            // Fetches all card UIDs in one call keyed by employee id, instead of one query per
            // employee.
            var cardUids = await _nfcCardMappingRepository.GetCardUidsByEmpIdsAsync(empIds);
            foreach (var emp in allEmployees)
            {
                var data = new EmployeeMasterDataDTO
                {
                    EmpId = emp.EmpId,
                    EmpName = emp.EmpName,
                    PhoneNumber = emp.PhoneNumber,
                    Email = emp.Email,
                    CardId = cardUids.TryGetValue(emp.EmpId, out var uid) ? uid : null
                };
                allEmployeeData.Add(data);
            }
        }
        // Returns an empty list, never null, when the repository gives no employees.
        return allEmployeeData;
    }

    public async Task<EmployeeMasterDataDTO?> GetEmployeeByIdAsync(int empId)
    {
        var employeeData = await _employeeRepository.GetEmployeeByIdAsync(empId);
        if (employeeData != null)
        {
            // The card lookup is made only for an existing employee, and CardId is null when no
            // card is mapped.
            var mapping = await _nfcCardMappingRepository.GetByEmpIdAsync(empId);
            return new EmployeeMasterDataDTO
            {
                EmpId = employeeData.EmpId,
                EmpName = employeeData.EmpName,
                PhoneNumber = employeeData.PhoneNumber,
                Email = employeeData.Email,
                CardId = mapping?.Uid
            };
        }
        return null;
    }

    public async Task<bool> UpdateEmployeeAsync(EmployeeMasterDataDTO employeeDto)
    {
        // Fetch existing employee first
        var existingEmployee = await _employeeRepository.GetEmployeeByIdAsync(employeeDto.EmpId);
        // Returns false for an unknown id, without writing anything.
        if (existingEmployee == null) return false;

        // Only update changed fields
        existingEmployee.EmpName = employeeDto.EmpName;
        existingEmployee.PhoneNumber = employeeDto.PhoneNumber;
        existingEmployee.Email = employeeDto.Email;

        // The loaded entity is saved, so fields not copied from the DTO keep their stored values;
        // the method returns true once the update call completes.
        await _employeeRepository.UpdateEmployeeAsync(existingEmployee);
        return true;
    }

    public async Task<bool> DeleteEmployeeAsync(int id)
    {
        return await _employeeRepository.DeleteEmployeeAsync(id);
    }
}
