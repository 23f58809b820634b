/*
 * Registers a two-way AutoMapper map between Role and DTORole, pairing members by name.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Domain.Entities;
using AutoMapper;

namespace AttendanceManagement.Application.Mapping;

public class RoleProfile : Profile
{
    public RoleProfile()
    {
        CreateMap<Role, DTORole>().ReverseMap();
    }
}
