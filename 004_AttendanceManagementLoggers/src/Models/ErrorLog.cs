/*
 * Describes a stored log record with the same nullable fields as LogEntryDto, plus an integer Id
 * and a CreatedAt timestamp that the entry type lacks.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AttendanceManagement.Loggers.Models
{
    public class ErrorLog
        {
            public int Id { get; set; }

            public string? ControllerName { get; set; }
            public string? ActionMethod { get; set; }
            public string? Exception { get; set; }
            public string? RequestPayload { get; set; }
            public int? StatusCode { get; set; }
            /// <summary>
            /// A free-form string, so no enum limits which log type values are stored.
            /// </summary>
            public string? LogType { get; set; }
            public string? StackTrace { get; set; }
            public Guid? TraceId { get; set; }
            /// <summary>
            /// LogEntryDto has no matching field, so anything that builds a record from an entry
            /// must set this itself.
            /// </summary>
            public DateTime? CreatedAt { get; set; }
     }
}
