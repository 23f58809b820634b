/*
 * Contract for patient treatment master records: listing open or all per patient, creating one
 * from a visit, closing, and prefill lookup.
 */
using AttendanceManagement.Application.DTOs;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    public interface IPatientTreatmentMasterRepository
    {
        Task<List<PatientTreatmentMasterItemDto>> GetOpenByPatientIdAsync(int patientId);
        /// <summary>
        /// Returns an int; the amounts are optional and default to null.
        /// </summary>
        Task<int> CreateForVisitTreatmentAsync(int patientVisitId, int treatmentId, bool closeTreatment, int? totalAmount = null, int? receivedAmount = null);
        Task UpdateLabelAndCloseTreatmentAsync(int id, bool closeTreatment);
        Task<PatientTreatmentResponseDto?> GetPrefillDataByMasterIdAsync(int masterId);
        Task<List<PatientTreatmentMasterGridDto>> GetAllByPatientIdAsync(int patientId);
    }
}
