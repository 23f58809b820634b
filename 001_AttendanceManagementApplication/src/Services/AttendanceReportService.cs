/*
 * Builds a per-day attendance report for every employee over an inclusive date range. It loads all
 * employees and the attendance records in the range once, indexes the records by employee and
 * date, then walks each day and each employee to give each pair a status of Present, WeekOff or
 * Absent.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Application.Interfaces.Services;
using AttendanceManagement.Domain.Enums;

namespace AttendanceManagement.Application.Services;

public class AttendanceReportService : IAttendanceReportService
{
    private readonly IEmployeeRepository _employeeRepository;
    private readonly IEmployeeAttendanceRepository _employeeAttendanceRepository;

    public AttendanceReportService(
        IEmployeeRepository employeeRepository,
        IEmployeeAttendanceRepository employeeAttendanceRepository)
    {
        _employeeRepository = employeeRepository;
        _employeeAttendanceRepository = employeeAttendanceRepository;
    }

    /// <summary>
    /// Produces one row per day per employee, ordered by date and then employee; a 7-day range with
    /// 3 employees gives 21 rows, and a start after the end gives an empty list.
    /// </summary>
    public async Task<List<AttendanceReportDto>> GetAttendanceReportAsync(DateTime startDate, DateTime endDate)
    {
        var employees = await _employeeRepository.GetAllEmployeesAsync();
        // Time of day is dropped, so an endDate of 17:00 still includes that whole day in the
        // range.
        var start = DateOnly.FromDateTime(startDate);
        var end = DateOnly.FromDateTime(endDate);
        var attendanceList = await _employeeAttendanceRepository.GetByDateRangeAsync(start, end);
        // Puts the (EmpId, Date) pairs in a set so each check inside the loop is a hash lookup;
        // several records for the same employee and day collapse to one entry.
        var attendedSet = attendanceList
            .Select(a => (a.EmpId, a.Date))
            .ToHashSet();

        var result = new List<AttendanceReportDto>();
        for (var date = start; date <= end; date = date.AddDays(1))
        {
            foreach (var emp in employees)
            {
                AttendanceStatus status;
                // Attendance is checked before the weekend rule, so a punch on a Saturday or
                // Sunday still reports Present rather than WeekOff.
                if (attendedSet.Contains((emp.EmpId, date)))
                    status = AttendanceStatus.Present;
                else if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
                    status = AttendanceStatus.WeekOff;
                else
                    status = AttendanceStatus.Absent;

                result.Add(new AttendanceReportDto
                {
                    EmpId = emp.EmpId,
                    EmpName = emp.EmpName,
                    Date = date.ToDateTime(TimeOnly.MinValue),
                    Status = status
                });
            }
        }

        return result;
    }
}
