/*
 * Forwards treatment-master queries to IPatientTreatmentMasterRepository unchanged: open masters
 * for a patient, prefill data for one master, and the full grid list for a patient. The repository
 * tasks are returned without awaiting, so any exception surfaces when the caller awaits.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;

namespace AttendanceManagement.Application.Services;

public class PatientTreatmentMasterService : IPatientTreatmentMasterService
{
    private readonly IPatientTreatmentMasterRepository _repository;

    public PatientTreatmentMasterService(IPatientTreatmentMasterRepository repository)
    {
        _repository = repository;
    }

    public Task<List<PatientTreatmentMasterItemDto>> GetOpenByPatientIdAsync(int patientId)
        => _repository.GetOpenByPatientIdAsync(patientId);

    public Task<PatientTreatmentResponseDto?> GetPrefillDataByMasterIdAsync(int masterId)
        => _repository.GetPrefillDataByMasterIdAsync(masterId);

    public Task<List<PatientTreatmentMasterGridDto>> GetAllByPatientIdAsync(int patientId)
        => _repository.GetAllByPatientIdAsync(patientId);
}
