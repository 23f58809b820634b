/*
 * Registers a two-way AutoMapper map between Department and DTODepartment, pairing members by
 * matching name.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Domain.Entities;
using AutoMapper;

namespace AttendanceManagement.Application.Mapping;

public class DepartmentProfile : Profile
{
    public DepartmentProfile()
    {
        CreateMap<Department, DTODepartment>().ReverseMap();
    }
}
