/*
 * Declares one asynchronous report query over a date range given as two DateOnly bounds.
 */
using AttendanceManagement.Application.DTOs;
using System;
using System.Threading.Tasks;

namespace AttendanceManagement.Application.Interfaces.Services
{
    public interface IReportService
    {
        Task<GetReportResponseDto> GetReportAsync(DateOnly startDate, DateOnly endDate);
    }

}
