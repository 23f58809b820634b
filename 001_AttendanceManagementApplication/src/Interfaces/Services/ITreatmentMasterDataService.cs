/*
 * Declares a single asynchronous query, with no filter parameters, returning treatment master data
 * as a list of TreatmentMasterDataDto.
 */
using AttendanceManagement.Application.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface ITreatmentMasterDataService
    {
        Task<List<TreatmentMasterDataDto>> GetAllAsync();
    }
}
