/*
 * Treatment record contract; writes take PatientTreatmentResponseDto, and AddAsync returns the
 * PatientVisitTreatment entity.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Domain.Entities;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    public interface IPatientTreatmentRepository
    {
        Task<PatientVisitTreatment> AddAsync(PatientTreatmentResponseDto dto);
        Task<List<PatientTreatmentResponseDto>> GetAllAsync();
        /// <summary>
        /// Nullable return, so callers must handle an id with no record.
        /// </summary>
        Task<PatientTreatmentResponseDto?> GetByIdAsync(int id);
        Task<bool> UpdateAsync(int id, PatientTreatmentResponseDto dto);
    }
}
