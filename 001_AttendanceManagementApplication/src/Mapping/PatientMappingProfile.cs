using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Domain.Entities;
using AutoMapper;

namespace AttendanceManagement.Application.Mapping;

public class PatientMappingProfile : Profile
{
    public PatientMappingProfile()
    {
        // CardUid is set only from PatientNfcCardMapping (not from PatientMasterData)
        CreateMap<PatientMasterData, PatientMasterDataDTO>()
            .ForMember(dest => dest.CardUid, opt => opt.Ignore());
    }
}
