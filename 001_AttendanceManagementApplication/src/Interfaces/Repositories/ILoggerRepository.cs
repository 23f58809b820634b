/*
 * Persists ErrorLog entries; the cancellation token has a default, so callers may omit it.
 */
using AttendanceManagement.Loggers.Models;

namespace AttendanceManagement.Application.Interfaces.Repositories
{
    public interface ILoggerRepository
    {
        Task AddAsync(ErrorLog log, CancellationToken cancellationToken = default);
    }
}
