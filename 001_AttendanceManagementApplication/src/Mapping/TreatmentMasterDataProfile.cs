/*
 * Registers a one-way AutoMapper map from TreatmentMasterData to TreatmentMasterDataDto. No
 * reverse map is defined, so DTOs cannot be mapped back.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Domain.Entities;
using AutoMapper;

namespace AttendanceManagement.Application.Mapping;

public class TreatmentMasterDataProfile : Profile
{
    public TreatmentMasterDataProfile()
    {
        CreateMap<TreatmentMasterData, TreatmentMasterDataDto>();
    }
}
