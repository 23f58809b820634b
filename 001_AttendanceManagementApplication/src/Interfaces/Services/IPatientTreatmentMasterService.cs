/*
 * Declares read-only asynchronous queries over patient treatment masters: open items or grid rows
 * for one patient, and prefill data looked up by master id.
 */
using AttendanceManagement.Application.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface IPatientTreatmentMasterService
    {
        Task<List<PatientTreatmentMasterItemDto>> GetOpenByPatientIdAsync(int patientId);
        Task<PatientTreatmentResponseDto> GetPrefillDataByMasterIdAsync(int masterId);
        Task<List<PatientTreatmentMasterGridDto>> GetAllByPatientIdAsync(int patientId);
    }
}
