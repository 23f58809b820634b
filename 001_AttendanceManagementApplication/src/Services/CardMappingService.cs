/*
 * Links NFC card UIDs to employees and records attendance when a card is presented. UIDs are
 * trimmed before every repository call, so lookups use the same form that was stored. Marking
 * attendance resolves the card to an employee id and then hands that id to the attendance service,
 * which decides between punch-in and punch-out.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;
using AttendanceManagement.Domain.Entities;

namespace AttendanceManagement.Application.Services;

public class CardMappingService : ICardMappingService
{
    private readonly INfcCardMappingRepository _nfcCardMappingRepo;
    private readonly IEmployeeAttendanceService _employeeAttendanceService;
    private readonly IEmployeeRepository _employeeRepo;

    public CardMappingService(
        INfcCardMappingRepository nfcCardMappingRepo,
        IEmployeeAttendanceService employeeAttendanceService,
        IEmployeeRepository employeeRepo)
    {
        _nfcCardMappingRepo = nfcCardMappingRepo;
        _employeeAttendanceService = employeeAttendanceService;
        _employeeRepo = employeeRepo;
    }

    /// <summary>
    /// Returns null both for a blank UID and for a UID with no mapping.
    /// </summary>
    public async Task<int?> GetEmployeeIdByCardUidAsync(string cardUid)
    {
        if (string.IsNullOrWhiteSpace(cardUid))
            return null;
        var mapping = await _nfcCardMappingRepo.GetByUidAsync(cardUid.Trim());
        return mapping?.EmpId;
    }

    /// <summary>
    /// Returns false for a blank UID or an unknown employee; otherwise it creates or replaces the
    /// mapping and returns true.
    /// </summary>
    public async Task<bool> MapCardToEmployeeAsync(string cardUid, int empId)
    {
        if (string.IsNullOrWhiteSpace(cardUid))
            return false;
        var employee = await _employeeRepo.GetEmployeeByIdAsync(empId);
        if (employee == null)
            return false;
        var mapping = new NfcCardMapping
        {
            Uid = cardUid.Trim(),
            EmpId = empId
        };
        await _nfcCardMappingRepo.AddOrUpdateAsync(mapping);
        return true;
    }

    /// <summary>
    /// Returns null when the card is unmapped; if the mapping points to an employee the attendance
    /// service cannot find, that service's exception propagates from here.
    /// </summary>
    public async Task<DTOEmployeeAttendance?> MarkAttendanceByCardUidAsync(string cardUid)
    {
        if (string.IsNullOrWhiteSpace(cardUid))
            return null;

        // No mapping entry for the card: return null
        int? empId = await GetEmployeeIdByCardUidAsync(cardUid);
        if (empId == null)
            return null;

        // Punch In/Out via existing service
        return await _employeeAttendanceService.AddAttendanceAsync(empId.Value);
    }
}
