/*
 * Turns log entries into ErrorLog records and stores them through the logger repository, one
 * record for each call, forwarding the cancellation token to the write. Exception logs keep the
 * exception text and stack trace, while info logs always store null for both. When the entry gives
 * no LogType, the type defaults to "Exception" or "Info" depending on the method called.
 */
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Loggers.Interfaces;
using AttendanceManagement.Loggers.Models;

namespace AttendanceManagement.Application.Services;

/// <summary>
/// Application layer service for writing exception and info logs. Uses ILoggerRepository.
/// </summary>
public class LoggerService : ILoggerService
{
    private readonly ILoggerRepository _loggerRepository;

    public LoggerService(ILoggerRepository loggerRepository)
    {
        _loggerRepository = loggerRepository;
    }

    public async Task LogExceptionAsync(LogEntryDto entry, CancellationToken cancellationToken = default)
    {
        var log = new ErrorLog
        {
            ControllerName = entry.ControllerName,
            ActionMethod = entry.ActionMethod,
            Exception = entry.Exception,
            RequestPayload = entry.RequestPayload,
            StatusCode = entry.StatusCode,
            LogType = entry.LogType ?? "Exception",
            StackTrace = entry.StackTrace,
            TraceId = entry.TraceId
        };
        await _loggerRepository.AddAsync(log, cancellationToken);
    }

    public async Task LogInfoAsync(LogEntryDto entry, CancellationToken cancellationToken = default)
    {
        var log = new ErrorLog
        {
            ControllerName = entry.ControllerName,
            ActionMethod = entry.ActionMethod,
            Exception = null,
            RequestPayload = entry.RequestPayload,
            StatusCode = entry.StatusCode,
            LogType = entry.LogType ?? "Info",
            StackTrace = null,
            TraceId = entry.TraceId
        };
        await _loggerRepository.AddAsync(log, cancellationToken);
    }
}
