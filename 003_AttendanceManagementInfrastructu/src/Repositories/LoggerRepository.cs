/*
 * Writes error log entries through the EF Core context, stamping each with the current UTC time
 * and saving at once. The cancellation token is passed to both the add and the save.
 */
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Infrastructure;
using AttendanceManagement.Loggers.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace AttendanceManagement.Infrastructure.Repositories
{
    public class LoggerRepository : ILoggerRepository
    {
        private readonly AppDbContext _context;

        public LoggerRepository(AppDbContext context)
        {
            _context = context;
        }

        public async Task AddAsync(ErrorLog log, CancellationToken cancellationToken = default)
        {
            // Any time the caller already set is overwritten.
            log.CreatedAt = DateTime.UtcNow;
            await _context.Logger.AddAsync(log, cancellationToken);
            await _context.SaveChangesAsync(cancellationToken);
        }
    }
}
