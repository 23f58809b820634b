/*
 * AutoMapper profile for user mappings.
 */
#nullable disable
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Domain.Entities;
using AutoMapper;


namespace AttendanceManagement.Application.Mapping
{
    public class UserProfile : Profile
    {
        public UserProfile()
        {
            CreateMap<User, DTOUser>();

            // PasswordHash is ignored, so mapping a login request never copies its password field
            // onto User; it must be set separately.
            CreateMap<DTOLoginRequest, User>()
                .ForMember(dest => dest.PasswordHash, opt => opt.Ignore());
        }
    }
}
