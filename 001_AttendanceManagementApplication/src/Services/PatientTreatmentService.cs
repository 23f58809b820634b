/*
 * Records treatments against patient visits and keeps the related treatment master row in step.
 * Creating a treatment first checks that the visit exists. It then either opens a new master from
 * the first id in the comma-separated Treatments text, or, when the DTO already names a master,
 * calls UpdateLabelAndCloseTreatmentAsync on it after saving. Updates save first and then call the
 * same master method if a master is named. Reads pass straight to the repository.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;
using AttendanceManagement.Domain.Entities;

namespace AttendanceManagement.Application.Services;

public class PatientTreatmentService : IPatientTreatmentService
{
    private readonly IPatientTreatmentRepository _repository;
    private readonly IPatientVisitRepository _visitRepository;
    private readonly IPatientTreatmentMasterRepository _masterRepository;

    public PatientTreatmentService(
        IPatientTreatmentRepository repository,
        IPatientVisitRepository visitRepository,
        IPatientTreatmentMasterRepository masterRepository)
    {
        _repository = repository;
        _visitRepository = visitRepository;
        _masterRepository = masterRepository;
    }

    /// <summary>
    /// Throws ArgumentNullException for a null DTO and ArgumentException when the visit id is
    /// unknown.
    /// </summary>
    public async Task<PatientTreatmentResponseDto> CreateTreatmentAsync(PatientTreatmentResponseDto dto)
    {
        ArgumentNullException.ThrowIfNull(dto);
        if (_visitRepository is null)
        {
            throw new InvalidOperationException("Patient visit repository was not injected. Check dependency injection registration.");
        }

        var visitExists = await _visitRepository.ExistsAsync(dto.PatientVisitId);
        if (!visitExists)
        {
            throw new ArgumentException(
                $"Patient visit with Id {dto.PatientVisitId} does not exist. Ensure the API connection string (appsettings ConnectionStrings:DefaultConnection) points to the same Supabase project where the visit was created.");
        }

        // isExistingMaster is captured before the create branch, so a master created just below is
        // not updated a second time after AddAsync.
        var isExistingMaster = dto.PatientTreatmentId.HasValue;
        // A new master is created only when the DTO names none and the first comma-separated entry
        // parses as an int. Example: Treatments "3, 7" opens a master for treatment 3 on this
        // visit. "abc,3" or an empty string creates none, and the treatment is saved with
        // PatientTreatmentId still null.
        if (!isExistingMaster && !string.IsNullOrWhiteSpace(dto.Treatments) &&
            int.TryParse(dto.Treatments.Split(',')[0].Trim(), out var treatmentId))
        {
            var masterId = await _masterRepository.CreateForVisitTreatmentAsync(
                dto.PatientVisitId,
                treatmentId,
                dto.CloseTreatment ?? false,
                dto.TotalAmount,
                dto.ReceivedAmount);
            // The new master id is written into the DTO before AddAsync, so the repository
            // receives it with the treatment.
            dto.PatientTreatmentId = masterId;
        }

        var entity = await _repository.AddAsync(dto);

        if (isExistingMaster && dto.PatientTreatmentId.HasValue)
        {
            await _masterRepository.UpdateLabelAndCloseTreatmentAsync(
                dto.PatientTreatmentId.Value,
                dto.CloseTreatment ?? false);
        }

        // The response is rebuilt from the saved entity, so PatientTreatmentId, CloseTreatment and
        // the amounts from the input are not carried back.
        return MapToDto(entity);
    }

    public async Task<List<PatientTreatmentResponseDto>> GetAllTreatmentsAsync()
    {
        return await _repository.GetAllAsync();
    }

    public async Task<PatientTreatmentResponseDto?> GetTreatmentByIdAsync(int id)
    {
        return await _repository.GetByIdAsync(id);
    }

    /// <summary>
    /// Returns false without touching the master when the repository reports no update. A null
    /// CloseTreatment is passed to the master as false.
    /// </summary>
    public async Task<bool> UpdateTreatmentAsync(int id, PatientTreatmentResponseDto dto)
    {
        var updated = await _repository.UpdateAsync(id, dto);
        if (!updated) return false;

        if (dto.PatientTreatmentId.HasValue)
        {
            await _masterRepository.UpdateLabelAndCloseTreatmentAsync(
                dto.PatientTreatmentId.Value,
                dto.CloseTreatment ?? false);
        }

        return true;
    }

    private static PatientTreatmentResponseDto MapToDto(PatientVisitTreatment treatment)
    {
        return new PatientTreatmentResponseDto
        {
            Id = treatment.Id,
            PatientVisitId = treatment.PatientVisitId,
            DoctorComment = treatment.DoctorComment,
            PatientFeedback = treatment.PatientFeedback,
            Allergies = treatment.Allergies,
            MapXray = treatment.MapXray,
            MapPrescription = treatment.MapPrescription,
            Treatments = treatment.Treatments,
        };
    }
}
