/*
 * Patient persistence contract, with paged search and both delete and revoke operations.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Domain.Entities;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    public interface IPatientRepository
    {
        Task<PatientMasterData> AddPatientAsync(PatientMasterDataDTO patientDto);
        Task<List<PatientMasterData>> GetAllPatientsAsync();
        /// <summary>
        /// Returns one page and the total count; showDeleted defaults to false, and search may be
        /// null.
        /// </summary>
        Task<(List<PatientMasterData> Patients, int TotalCount)> GetPatientsPagedAsync(int pageNumber, int pageSize, string? search, bool showDeleted = false);
        Task<PatientMasterData> GetPatientByIdAsync(int patientId);
        Task UpdatePatientAsync(PatientMasterData patient);
        Task<bool> DeletePatientAsync(int id);
        /// <summary>
        /// Separate from DeletePatientAsync; both return a bool outcome.
        /// </summary>
        Task<bool> RevokePatientAsync(int id);
    }
}
