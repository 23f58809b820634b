/*
 * Creates and reads patient visits, adding the patient name and NFC card UID to DTOPatientVisit
 * after mapping. AddVisitAsync stamps a new visit with the current date and time in India Standard
 * Time, saves it, maps it and then fills in name and card. The full list uses the repository's
 * enriched query instead of per-visit lookups, while single reads and adds make separate patient
 * and card lookups. Paging and deletion are delegated unchanged.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;
using AttendanceManagement.Domain.Entities;
using AutoMapper;
using System;

namespace AttendanceManagement.Application.Services;

public class PatientVisitService : IPatientVisitService
{
    private readonly IPatientVisitRepository _visitRepo;
    private readonly IPatientRepository _patientRepo;
    private readonly IPatientNfcCardMappingRepository _patientNfcCardMappingRepo;
    private readonly IMapper _mapper;

    public PatientVisitService(IPatientVisitRepository visitRepo, IPatientRepository patientRepo, IPatientNfcCardMappingRepository patientNfcCardMappingRepo, IMapper mapper)
    {
        _visitRepo = visitRepo;
        _patientRepo = patientRepo;
        _patientNfcCardMappingRepo = patientNfcCardMappingRepo;
        _mapper = mapper;
    }

    public async Task<DTOPatientVisit> AddVisitAsync(int patientId)
    {
        var patient = await _patientRepo.GetPatientByIdAsync(patientId);
        // An unknown patient id raises a plain Exception rather than returning null, so callers
        // such as MarkVisitByCardUidAsync see it as an error.
        if (patient == null)
            throw new Exception("Patient not found.");
        // FindSystemTimeZoneById throws TimeZoneNotFoundException if the host cannot resolve this
        // id. Converting from the UTC clock makes VisitDate and VisitTime follow Indian local time
        // whatever the server's own zone.
        var ist = TimeZoneInfo.FindSystemTimeZoneById("India Standard Time");
        var now = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, ist);
        var visitDate = DateOnly.FromDateTime(now);
        // VisitTime is the time of day as a TimeSpan, for example 14:05:30 for a visit at 2:05:30
        // pm IST.
        var visitTime = now.TimeOfDay;
        var visit = new PatientVisit
        {
            PatientId = patientId,
            VisitDate = visitDate,
            VisitTime = visitTime,
            IsDeleted = false
        };
        var result = await _visitRepo.AddVisitAsync(visit);
        var dto = _mapper.Map<DTOPatientVisit>(result);
        // The name comes from the patient loaded at the start. CardUid stays null when the patient
        // has no card mapping.
        dto.PatientName = patient.Name;
        var mapping = await _patientNfcCardMappingRepo.GetByPatientIdAsync(patientId);
        dto.CardUid = mapping?.Uid;
        return dto;
    }

    public async Task<List<DTOPatientVisit>> GetAllVisitsAsync()
    {
        var enriched = await _visitRepo.GetEnrichedVisitsAsync();
        return enriched.Select(x => new DTOPatientVisit
        {
            Id = x.Visit.Id,
            PatientId = x.Visit.PatientId,
            PatientName = x.PatientName,
            CardUid = x.CardUid,
            VisitDate = x.Visit.VisitDate,
            VisitTime = x.Visit.VisitTime,
            TotalAmount = x.Visit.TotalAmount,
            ReceivedAmount = x.Visit.ReceivedAmount,
            Balance = x.Visit.Balance
        }).ToList();
    }

    public async Task<DTOPagedResult> GetVisitsPagedAsync(int pageNumber, int pageSize, int? patientId, DateOnly? fromDate, DateOnly? toDate)
    {
        return await _visitRepo.GetVisitsPagedAsync(pageNumber, pageSize, patientId, fromDate, toDate);
    }

    /// <summary>
    /// Returns null for an unknown visit. A visit whose patient is no longer found is still
    /// returned, with PatientName null.
    /// </summary>
    public async Task<DTOPatientVisit?> GetVisitByIdAsync(int visitId)
    {
        var visit = await _visitRepo.GetVisitByIdAsync(visitId);
        if (visit == null)
            return null;

        var dto = _mapper.Map<DTOPatientVisit>(visit);
        var patient = await _patientRepo.GetPatientByIdAsync(visit.PatientId);
        var mapping = await _patientNfcCardMappingRepo.GetByPatientIdAsync(visit.PatientId);
        dto.PatientName = patient?.Name;
        dto.CardUid = mapping?.Uid;
        return dto;
    }

    public async Task<bool> DeleteVisitByIdAsync(int visitId)
    {
        return await _visitRepo.DeleteVisitByIdAsync(visitId);
    }
}
