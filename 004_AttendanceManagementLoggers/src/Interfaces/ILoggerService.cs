/*
 * Declares an asynchronous logging contract that takes a LogEntryDto, with separate exception and
 * informational calls that each accept an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

using AttendanceManagement.Loggers.Models;
namespace AttendanceManagement.Loggers.Interfaces
{
    public interface ILoggerService
    {
        Task LogExceptionAsync(LogEntryDto entry, CancellationToken cancellationToken = default);
        Task LogInfoAsync(LogEntryDto entry, CancellationToken cancellationToken = default);
    }
}
