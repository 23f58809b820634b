using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Domain.Entities;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    /// <summary>
    /// Visit store; the enriched form adds patient name and card where known.
    /// </summary>
    public interface IPatientVisitRepository
    {
        Task<PatientVisit> AddVisitAsync(PatientVisit visit);
        Task<List<PatientVisit>> GetAllVisitsAsync();
        Task<List<(PatientVisit Visit, string? PatientName, string? CardUid)>> GetEnrichedVisitsAsync();
        /// <summary>
        /// Filters by patient when patientId is given, and by VisitDate (inclusive) when fromDate or
        /// toDate is given.
        /// </summary>
        Task<DTOPagedResult> GetVisitsPagedAsync(int pageNumber, int pageSize, int? patientId = null, DateOnly? fromDate = null, DateOnly? toDate = null);
        Task<PatientVisit> GetVisitByIdAsync(int visitId);
        Task<bool> ExistsAsync(int visitId);
        /// <summary>
        /// Returns false when the visit does not exist.
        /// </summary>
        Task<bool> DeleteVisitByIdAsync(int visitId);
    }
}
