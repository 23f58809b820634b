/*
 * Declares asynchronous create, list, fetch and update of patient treatments, using
 * PatientTreatmentResponseDto for both the payload sent and the record returned.
 */
using AttendanceManagement.Application.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface IPatientTreatmentService
    {
        Task<PatientTreatmentResponseDto> CreateTreatmentAsync(PatientTreatmentResponseDto dto);
        Task<List<PatientTreatmentResponseDto>> GetAllTreatmentsAsync();
        Task<PatientTreatmentResponseDto> GetTreatmentByIdAsync(int id);
        /// <summary>
        /// The id is passed separately from the DTO, and the outcome comes back as a bool.
        /// </summary>
        Task<bool> UpdateTreatmentAsync(int id, PatientTreatmentResponseDto dto);
    }
}
