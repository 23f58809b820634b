/*
 * Maps attendance entities one way to DTOEmployeeAttendance. EmpName is filled from the related
 * Employee's EmpName, and every other member is paired by matching name.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Domain.Entities;
using AutoMapper;

namespace AttendanceManagement.Application.Mapping;

public class EmployeeAttendanceProfile : Profile
{
    public EmployeeAttendanceProfile()
    {
        CreateMap<EmployeeAttendance, DTOEmployeeAttendance>()
            .ForMember(dest => dest.EmpName,
                opt => opt.MapFrom(src => src.Employee.EmpName));
    }
}
