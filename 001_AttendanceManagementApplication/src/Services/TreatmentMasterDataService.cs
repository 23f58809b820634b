/*
 * Returns the full treatment master list by awaiting ITreatmentMasterDataRepository.GetAllAsync.
 * The repository already yields TreatmentMasterDataDto objects, so no mapping happens here.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;

namespace AttendanceManagement.Application.Services;

public class TreatmentMasterDataService : ITreatmentMasterDataService
{
    private readonly ITreatmentMasterDataRepository _repository;

    public TreatmentMasterDataService(ITreatmentMasterDataRepository repository)
    {
        _repository = repository;
    }

    public async Task<List<TreatmentMasterDataDto>> GetAllAsync()
    {
        return await _repository.GetAllAsync();
    }
}
