/*
 * Links NFC card UIDs to patients and records a visit when a mapped card is presented. Card UIDs
 * are trimmed before every repository lookup or write, so stray spaces from a reader resolve to
 * the same mapping. MapCardToPatientAsync checks the patient, then any existing mapping for the
 * card, then upserts, writing numbered Info log steps through LogStepAsync, whose own failures are
 * swallowed. MarkVisitByCardUidAsync resolves the patient through GetPatientIdByCardUidAsync and
 * hands the id to IPatientVisitService.AddVisitAsync.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Enums;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;
using AttendanceManagement.Loggers.Interfaces;
using AttendanceManagement.Loggers.Models;
using Microsoft.AspNetCore.Http;

namespace AttendanceManagement.Application.Services;

public class PatientCardMappingService : IPatientCardMappingService
{
    /// <summary>
    /// Fallback controller name for log entries when the caller passes none; the action name falls
    /// back to "MapCardToPatient" in the same way.
    /// </summary>
    private const string DefaultControllerName = "PatientVisitController";

    private readonly IPatientNfcCardMappingRepository _patientNfcCardMappingRepo;
    private readonly IPatientVisitService _patientVisitService;
    private readonly IPatientRepository _patientRepo;
    private readonly ILoggerService _loggerService;

    public PatientCardMappingService(
        IPatientNfcCardMappingRepository patientNfcCardMappingRepo,
        IPatientVisitService patientVisitService,
        IPatientRepository patientRepo,
        ILoggerService loggerService)
    {
        _patientNfcCardMappingRepo = patientNfcCardMappingRepo;
        _patientVisitService = patientVisitService;
        _patientRepo = patientRepo;
        _loggerService = loggerService;
    }

    /// <summary>
    /// Returns null for a null, empty or whitespace UID, or when no mapping exists. The controller,
    /// action and trace parameters are accepted but not used in this method.
    /// </summary>
    public async Task<int?> GetPatientIdByCardUidAsync(
        string cardUid,
        string? controllerName = null,
        string? actionMethod = null,
        Guid? traceId = null)
    {
        if (string.IsNullOrWhiteSpace(cardUid))
            return null;

        var mapping = await _patientNfcCardMappingRepo.GetByUidAsync(cardUid.Trim());
        return mapping?.PatientId;
    }

    /// <summary>
    /// Writes one Info entry whose payload is the step label and its detail joined by " | ", for
    /// example "Step 2: Patient found | PatientId=7". Any exception from the logger is discarded so
    /// a logging failure cannot stop the mapping flow.
    /// </summary>
    private async Task LogStepAsync(string controllerName, string actionMethod, string step, string payload, Guid? traceId)
    {
        try
        {
            await _loggerService.LogInfoAsync(new LogEntryDto
            {
                ControllerName = controllerName,
                ActionMethod = actionMethod,
                LogType = "Info",
                RequestPayload = step + " | " + payload,
                StatusCode = StatusCodes.Status200OK,
                TraceId = traceId
            });
        }
        catch { /* ignore logging failure */ }
    }

    /// <summary>
    /// Returns PatientNotFound for a blank UID or an unknown patient id. Returns
    /// CardAlreadyMappedToOtherPatient when the UID belongs to a different patient who is still
    /// found, and Success after the upsert. A card mapped to a patient id that the repository no
    /// longer returns is taken over by the new patient.
    /// </summary>
    public async Task<MapCardResult> MapCardToPatientAsync(
        string cardUid,
        int patientId,
        string? controllerName = null,
        string? actionMethod = null,
        Guid? traceId = null)
    {
        var ctrl = controllerName ?? DefaultControllerName;
        var action = actionMethod ?? "MapCardToPatient";

        // A blank UID is reported as PatientNotFound before any logging or repository lookup.
        if (string.IsNullOrWhiteSpace(cardUid))
            return MapCardResult.PatientNotFound;

        await LogStepAsync(ctrl, action, "Step 1: Card mapping started", $"CardUid={cardUid}, PatientId={patientId}", traceId);

        var patient = await _patientRepo.GetPatientByIdAsync(patientId);
        if (patient is null)
        {
            return MapCardResult.PatientNotFound;
        }

        await LogStepAsync(ctrl, action, "Step 2: Patient found", $"PatientId={patientId}", traceId);

        var trimmedUid = cardUid.Trim();
        var existingMapping = await _patientNfcCardMappingRepo.GetByUidAsync(trimmedUid);

        await LogStepAsync(ctrl, action, "Step 3: Existing mapping checked",
            existingMapping == null ? "No existing mapping" : $"Existing PatientId={existingMapping.PatientId}", traceId);

        // A mapping to the same patient falls through to the upsert, so re-mapping a card to its
        // current owner succeeds. Example: card on patient 5, request for patient 9. If patient 5
        // is still found, the call stops with CardAlreadyMappedToOtherPatient; otherwise patient 9
        // gets the card.
        if (existingMapping is not null && existingMapping.PatientId != patientId)
        {
            var mappedPatient = await _patientRepo.GetPatientByIdAsync(existingMapping.PatientId);
            if (mappedPatient is not null)
            {
                return MapCardResult.CardAlreadyMappedToOtherPatient;
            }
        }

        await LogStepAsync(ctrl, action, "Step 4: Calling UpsertMappingForPatientAsync",
            $"CardUid={trimmedUid}, PatientId={patientId}", traceId);
        
        // The trimmed UID is stored, matching the trimmed lookups used elsewhere in this class. An
        // exception from the upsert propagates without being logged here.
        await _patientNfcCardMappingRepo.UpsertMappingForPatientAsync(trimmedUid, patientId);

        // Only a failure of the success log is caught here. It is logged as a 500 Exception entry,
        // and that second attempt is itself shielded. The original exception is then rethrown with
        // its stack trace, so a failing logger makes the call throw even though the upsert has
        // already run.
        try
        {
            await _loggerService.LogInfoAsync(new LogEntryDto
            {
                ControllerName = ctrl,
                ActionMethod = action,
                LogType = "Info",
                RequestPayload = $"Step 5: Card mapped successfully | CardUid={cardUid}, PatientId={patientId}",
                StatusCode = StatusCodes.Status200OK,
                TraceId = traceId
            });
        }
        catch (Exception ex)
        {
            try
            {
                await _loggerService.LogExceptionAsync(new LogEntryDto
                {
                    ControllerName = ctrl,
                    ActionMethod = action,
                    Exception = ex.Message,
                    StackTrace = ex.StackTrace,
                    LogType = "Exception",
                    StatusCode = StatusCodes.Status500InternalServerError,
                    TraceId = traceId
                });
            }
            catch { /* ignore logging failure */ }
            throw;
        }

        return MapCardResult.Success;
    }

    /// <summary>
    /// Returns null for a blank or unmapped UID; otherwise returns the visit added for the mapped
    /// patient. With PatientVisitService, a mapped patient who is no longer found raises an
    /// exception instead of null.
    /// </summary>
    public async Task<DTOPatientVisit?> MarkVisitByCardUidAsync(
        string cardUid,
        string? controllerName = null,
        string? actionMethod = null,
        Guid? traceId = null)
    {
        if (string.IsNullOrWhiteSpace(cardUid))
            return null;

        var patientId = await GetPatientIdByCardUidAsync(cardUid, controllerName, actionMethod, traceId);
        if (patientId == null)
            return null;

        return await _patientVisitService.AddVisitAsync(patientId.Value);
    }
}
