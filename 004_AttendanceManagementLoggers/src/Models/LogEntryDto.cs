/*
 * Carries the details of one logging call into ILoggerService. Every field is nullable, so callers
 * may leave any of them unset.
 */
using System;

namespace AttendanceManagement.Loggers.Models
{
    public class LogEntryDto
    {
        public string? ControllerName { get; set; }
        public string? ActionMethod { get; set; }
        public string? Exception { get; set; }
        public string? RequestPayload { get; set; }
        /// <summary>
        /// Nullable, so an entry can leave out a status code entirely.
        /// </summary>
        public int? StatusCode { get; set; }
        public string? LogType { get; set; }
        public string? StackTrace { get; set; }
        public Guid? TraceId { get; set; }
    }
}
