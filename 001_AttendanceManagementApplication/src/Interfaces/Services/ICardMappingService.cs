using AttendanceManagement.Application.DTOs;
#nullable disable
namespace AttendanceManagement.Application.Interfaces.Services
{
    /// <summary>
    /// Employee card lookup and NFC attendance punching.
    /// </summary>
    public interface ICardMappingService
    {
        /// <summary>
        /// Returns null for a card that maps to no employee.
        /// </summary>
        Task<int?> GetEmployeeIdByCardUidAsync(string cardUid);
        Task<bool> MapCardToEmployeeAsync(string cardUid, int empId);

        // This is the key method for punch-in/out using NFC card
        Task<DTOEmployeeAttendance?> MarkAttendanceByCardUidAsync(string cardUid);
    }
}
