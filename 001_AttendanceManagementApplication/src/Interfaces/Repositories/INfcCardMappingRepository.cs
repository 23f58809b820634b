using AttendanceManagement.Domain.Entities;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    /// <summary>
    /// Employee card mappings keyed by UID; a lookup returns null when the card is unmapped.
    /// </summary>
    public interface INfcCardMappingRepository
    {
        Task<NfcCardMapping?> GetByUidAsync(string uid);
        Task<NfcCardMapping?> GetByEmpIdAsync(int empId);
        Task<NfcCardMapping> AddOrUpdateAsync(NfcCardMapping mapping);

        /// <summary>Get all CardUids for the given EmpIds in one query. Returns dictionary EmpId -> CardUid.</summary>
        Task<Dictionary<int, string>> GetCardUidsByEmpIdsAsync(IReadOnlyList<int> empIds);
    }
}
