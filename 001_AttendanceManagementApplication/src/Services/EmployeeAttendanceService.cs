/*
 * Records punches for employees and reads or deletes attendance records, mapping entities to DTOs
 * with AutoMapper. The first punch of an employee's day in India Standard Time creates a record
 * with the punch-in time. Every later punch that day overwrites the punch-out time, so the last
 * punch wins.
 */
using AutoMapper;
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;
using AttendanceManagement.Domain.Entities;

namespace AttendanceManagement.Application.Services;

public class EmployeeAttendanceService : IEmployeeAttendanceService
{
    private readonly IEmployeeAttendanceRepository _attendanceRepo;
    private readonly IEmployeeRepository _employeeRepo;
    private readonly IMapper _mapper;

    public EmployeeAttendanceService(
        IEmployeeAttendanceRepository attendanceRepo,
        IEmployeeRepository employeeRepo,
        IMapper mapper)
    {
        _attendanceRepo = attendanceRepo;
        _employeeRepo = employeeRepo;
        _mapper = mapper;
    }

    /// <summary>
    /// Throws when the employee does not exist; the attendance day is the IST calendar date, so a
    /// punch at 20:00 UTC falls on the next day at 01:30 IST.
    /// </summary>
    public async Task<DTOEmployeeAttendance> AddAttendanceAsync(int empId)
    {
        var employee = await _employeeRepo.GetEmployeeByIdAsync(empId);
        if (employee == null)
            throw new Exception("Employee not found");

        // FindSystemTimeZoneById throws if the host does not know this zone id.
        TimeZoneInfo istZone = TimeZoneInfo.FindSystemTimeZoneById("India Standard Time");
        var istNow = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, istZone);

        DateOnly attendanceDate = DateOnly.FromDateTime(istNow);
        TimeSpan punchTime = istNow.TimeOfDay;

        var existingAttendance = await _attendanceRepo.GetTodayAttendanceAsync(empId, attendanceDate);
        EmployeeAttendance attendance;

        if (existingAttendance == null)
        {
            // First punch of the day — create new record with PunchInTime
            attendance = new EmployeeAttendance
            {
                EmpId = empId,
                Date = attendanceDate,
                PunchInTime = punchTime
            };
            await _attendanceRepo.AddAttendanceAsync(attendance);
        }
        else
        {
            // Punch already exists today — update PunchOutTime
            existingAttendance.PunchOutTime = punchTime;
            await _attendanceRepo.UpdateAttendanceAsync(existingAttendance);
            attendance = existingAttendance;
        }

        // Attaches the loaded employee before mapping so the DTO can include employee data even
        // for a newly added record.
        attendance.Employee = employee;
        return _mapper.Map<DTOEmployeeAttendance>(attendance);
    }

    public async Task<List<DTOEmployeeAttendance>> GetAllAttendanceAsync()
    {
        var items = await _attendanceRepo.GetAllAttendanceAsync();
        return _mapper.Map<List<DTOEmployeeAttendance>>(items);
    }

    public async Task<DTOEmployeeAttendance?> GetAttendanceByIdAsync(int attendanceId)
    {
        var item = await _attendanceRepo.GetAttendanceByIdAsync(attendanceId);
        // Returns null for an unknown id instead of mapping a null entity.
        return item == null ? null : _mapper.Map<DTOEmployeeAttendance>(item);
    }

    public async Task<bool> DeleteEmployeeAttendanceByIdAsync(int attendanceId)
    {
       return await _attendanceRepo.DeleteEmployeeAttendanceByIdAsync(attendanceId);
    }
}
