using AttendanceManagement.Domain.Entities;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    /// <summary>
    /// Patient card mappings, kept separate from employee cards.
    /// </summary>
    public interface IPatientNfcCardMappingRepository
    {
        Task<PatientNfcCardMapping?> GetByUidAsync(string uid);
        Task<PatientNfcCardMapping?> GetByPatientIdAsync(int patientId);
        Task<PatientNfcCardMapping> AddOrUpdateAsync(PatientNfcCardMapping mapping);

        /// <summary>Assign a card UID to a patient (add or update).</summary>
        Task<PatientNfcCardMapping> UpsertMappingForPatientAsync(string cardUid, int patientId);

        /// <summary>Get all CardUids for the given PatientIds in one query. Returns dictionary PatientId -> CardUid.</summary>
        Task<Dictionary<int, string>> GetCardUidsByPatientIdsAsync(IReadOnlyList<int> patientIds);
    }
}
