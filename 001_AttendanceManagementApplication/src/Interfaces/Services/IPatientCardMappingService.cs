/*
 * Maps patient card UIDs to patients and marks visits by card; every method accepts optional
 * controller, action and trace id values.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Enums;

namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface IPatientCardMappingService
    {
        Task<int?> GetPatientIdByCardUidAsync(string cardUid, string? controllerName = null, string? actionMethod = null, Guid? traceId = null);
        /// <summary>
        /// The result is one of the MapCardResult values: success, patient not found, or card
        /// already held by another patient.
        /// </summary>
        Task<MapCardResult> MapCardToPatientAsync(string cardUid, int patientId, string? controllerName = null, string? actionMethod = null, Guid? traceId = null);

        /// <summary>Marks a visit for the patient mapped to the given card UID.</summary>
        Task<DTOPatientVisit?> MarkVisitByCardUidAsync(string cardUid, string? controllerName = null, string? actionMethod = null, Guid? traceId = null);
    }
}
