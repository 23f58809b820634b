/*
 * Application-layer patient operations that join patient records with their NFC card UIDs. Single
 * and full-list reads load patients, look up card mappings and build results through the private
 * MapToDto, which recomputes Age from DOB at call time. The paged list maps with AutoMapper and
 * leaves CardUid unset, unless a card UID filter is given, in which case at most one patient is
 * returned. Updates copy editable fields onto the loaded entity and store a freshly computed Age.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;
using AttendanceManagement.Domain.Entities;
using AutoMapper;

namespace AttendanceManagement.Application.Services;

public class PatientService : IPatientService
{
    private readonly IPatientRepository _patientRepository;
    private readonly IPatientNfcCardMappingRepository _patientNfcCardMappingRepository;
    private readonly IMapper _mapper;

    public PatientService(IPatientRepository repository, IPatientNfcCardMappingRepository patientNfcCardMappingRepository, IMapper mapper)
    {
        _patientRepository = repository;
        _patientNfcCardMappingRepository = patientNfcCardMappingRepository;
        _mapper = mapper;
    }

    /// <summary>
    /// The repository receives the DTO itself; the returned DTO has CardUid null.
    /// </summary>
    public async Task<PatientMasterDataDTO> AddPatientAsync(PatientMasterDataDTO patientDto)
    {
        var patient = await _patientRepository.AddPatientAsync(patientDto);
        return MapToDto(patient, null);
    }

    public async Task<List<PatientMasterDataDTO>> GetAllPatientAsync()
    {
        var allPatients = await _patientRepository.GetAllPatientsAsync();
        var patientIds = allPatients.Select(p => p.PatientId).ToList();
        // Card UIDs for all listed patients come from one repository call and are joined by
        // PatientId. A patient missing from the dictionary gets a null CardUid.
        var cardUidsByPatientId = await _patientNfcCardMappingRepository.GetCardUidsByPatientIdsAsync(patientIds);

        return allPatients.Select(p => MapToDto(p,
            cardUidsByPatientId.TryGetValue(p.PatientId, out var uid) ? uid : null)).ToList();
    }

    /// <summary>
    /// With a non-blank cardUid, pageNumber, pageSize and search are ignored, and the result holds
    /// zero or one patient with TotalCount to match. Otherwise the repository pages and filters.
    /// </summary>
    public async Task<DTOPagedPatientResult> GetPatientsPagedAsync(int pageNumber, int pageSize, string? search, string? cardUid = null, bool showDeleted = false)
    {
        if (!string.IsNullOrWhiteSpace(cardUid))
        {
            var mapping = await _patientNfcCardMappingRepository.GetByUidAsync(cardUid.Trim());
            if (mapping is null)
            {
                return new DTOPagedPatientResult { PatientMasterData = new List<PatientMasterDataDTO>(), TotalCount = 0 };
            }

            // The patient's IsDeleted flag must equal showDeleted. With showDeleted true only a
            // deleted patient is returned, and with false only an active one.
            var patient = await _patientRepository.GetPatientByIdAsync(mapping.PatientId);
            if (patient is null)
            {
                return new DTOPagedPatientResult { PatientMasterData = new List<PatientMasterDataDTO>(), TotalCount = 0 };
            }

            // Respect showDeleted filter
            if ((showDeleted && !patient.IsDeleted) || (!showDeleted && patient.IsDeleted))
            {
                return new DTOPagedPatientResult { PatientMasterData = new List<PatientMasterDataDTO>(), TotalCount = 0 };
            }

            // The stored mapping UID is returned, not the caller's untrimmed input.
            var dto = MapToDto(patient, mapping.Uid);
            return new DTOPagedPatientResult
            {
                PatientMasterData = new List<PatientMasterDataDTO> { dto },
                TotalCount = 1
            };
        }

        // Age in these items is copied by AutoMapper from the stored entity, so it can differ from
        // the value MapToDto would compute from DOB.
        var (patients, totalCount) = await _patientRepository.GetPatientsPagedAsync(pageNumber, pageSize, search, showDeleted);
        // List without card uid here to avoid extra queries; caller can call GetPatientById for the card uid
        var items = _mapper.Map<List<PatientMasterDataDTO>>(patients);

        return new DTOPagedPatientResult
        {
            PatientMasterData = items,
            TotalCount = totalCount
        };
    }

    /// <summary>
    /// Returns null for an unknown id; otherwise the DTO carries the patient's card UID, or null if
    /// no card is mapped.
    /// </summary>
    public async Task<PatientMasterDataDTO?> GetPatientByIdAsync(int patientId)
    {
        var patient = await _patientRepository.GetPatientByIdAsync(patientId);
        if (patient is null)
            return null;

        var mapping = await _patientNfcCardMappingRepository.GetByPatientIdAsync(patientId);
        return MapToDto(patient, mapping?.Uid);
    }

    /// <summary>
    /// Returns false when the patient is not found. Only the listed fields are copied, so PatientId
    /// and other entity members keep their stored values. Age is recomputed from the new DOB, and a
    /// null DOB stores 0.
    /// </summary>
    public async Task<bool> UpdatePatientAsync(PatientMasterDataDTO patientDto)
    {
        var existingPatient = await _patientRepository.GetPatientByIdAsync(patientDto.PatientId);
        if (existingPatient is null)
            return false;

        existingPatient.Name = patientDto.Name;
        existingPatient.Address = patientDto.Address;
        existingPatient.PhoneNumber1 = patientDto.PhoneNumber1;
        existingPatient.PhoneNumber2 = patientDto.PhoneNumber2;
        existingPatient.DOB = patientDto.DOB;
        existingPatient.Age = CalculateAgeFromDob(patientDto.DOB);
        existingPatient.Gender = patientDto.Gender;
        existingPatient.Email = patientDto.Email;

        await _patientRepository.UpdatePatientAsync(existingPatient);
        return true;
    }

    /// <summary>
    /// Passes the repository's boolean result straight through; RevokePatientAsync below does the
    /// same.
    /// </summary>
    public async Task<bool> DeletePatientAsync(int id)
    {
        return await _patientRepository.DeletePatientAsync(id);
    }

    public async Task<bool> RevokePatientAsync(int id)
    {
        return await _patientRepository.RevokePatientAsync(id);
    }

    /// <summary>
    /// Age is derived from DOB on every call rather than copied from the entity, so it advances as
    /// birthdays pass.
    /// </summary>
    private static PatientMasterDataDTO MapToDto(PatientMasterData patient, string? cardUid)
    {
        return new PatientMasterDataDTO
        {
            PatientId = patient.PatientId,
            Name = patient.Name,
            Address = patient.Address,
            PhoneNumber1 = patient.PhoneNumber1,
            PhoneNumber2 = patient.PhoneNumber2,
            Age = CalculateAgeFromDob(patient.DOB),
            DOB = patient.DOB,
            Gender = patient.Gender,
            Email = patient.Email,
            CardUid = cardUid
        };
    }

    /// <summary>
    /// A missing DOB yields age 0.
    /// </summary>
    private static int CalculateAgeFromDob(DateOnly? dob)
    {
        if (dob is null) return 0;
        return CalculateAgeFromDobCore(dob.Value);
    }

    /// <summary>
    /// Today comes from the server's local clock. The birth year is subtracted from today's year,
    /// then one is taken off if this year's birthday is still ahead. Example: born in August,
    /// checked in March 25 years later. The first result is 25, but the birth date lies after today
    /// moved back 25 years, so the result is 24.
    /// </summary>
    private static int CalculateAgeFromDobCore(DateOnly dob)
    {
        var today = DateOnly.FromDateTime(DateTime.Today);
        var age = today.Year - dob.Year;

        if (dob > today.AddYears(-age))
            age--;

        return age;
    }
}
