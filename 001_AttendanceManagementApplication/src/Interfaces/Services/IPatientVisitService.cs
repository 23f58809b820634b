using AttendanceManagement.Application.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface IPatientVisitService
    {
        /// <summary>
        /// Only a patient id is taken; the service builds the rest of the visit itself.
        /// </summary>
        Task<DTOPatientVisit> AddVisitAsync(int patientId);
        Task<List<DTOPatientVisit>> GetAllVisitsAsync();
        /// <summary>
        /// A null patientId pages visits across all patients; fromDate and toDate, when given, bound
        /// VisitDate inclusively.
        /// </summary>
        Task<DTOPagedResult> GetVisitsPagedAsync(int pageNumber, int pageSize,int? patientId = null, DateOnly? fromDate = null, DateOnly? toDate = null);
        Task<DTOPatientVisit> GetVisitByIdAsync(int visitId);
        Task<bool> DeleteVisitByIdAsync(int visitId);
    }

}
