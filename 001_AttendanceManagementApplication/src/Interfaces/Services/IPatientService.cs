/*
 * Declares asynchronous patient operations exchanging PatientMasterDataDTO; update, delete and
 * revoke report their outcome as a bool instead of returning the record.
 */
using AttendanceManagement.Application.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface IPatientService
    {
        Task<PatientMasterDataDTO> AddPatientAsync(PatientMasterDataDTO patientDto);
        Task<List<PatientMasterDataDTO>> GetAllPatientAsync();
        /// <summary>
        /// Only page number and size are required; search and cardUid default to null, and
        /// showDeleted defaults to false.
        /// </summary>
        Task<DTOPagedPatientResult> GetPatientsPagedAsync(int pageNumber, int pageSize, string? search = null, string? cardUid = null, bool showDeleted = false);
        Task<PatientMasterDataDTO> GetPatientByIdAsync(int id);
        Task<bool> UpdatePatientAsync(PatientMasterDataDTO patientDto);
        Task<bool> DeletePatientAsync(int id);
        Task<bool> RevokePatientAsync(int id);
    }
}
