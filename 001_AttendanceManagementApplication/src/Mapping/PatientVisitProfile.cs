/*
 * Registers a one-way AutoMapper map from PatientVisit to DTOPatientVisit. PatientVisitService
 * uses it and then adds the name and card UID.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Domain.Entities;
using AutoMapper;

namespace AttendanceManagement.Application.Mapping;

public class PatientVisitProfile : Profile
{
    public PatientVisitProfile()
    {
        CreateMap<PatientVisit, DTOPatientVisit>();
    }
}
