/*
 * Lists all treatment master entries, including the IsDeleted flag on each.
 */
using AttendanceManagement.Application.DTOs;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    public interface ITreatmentMasterDataRepository
    {
        Task<List<TreatmentMasterDataDto>> GetAllAsync();
    }
}
