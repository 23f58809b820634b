using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AttendanceManagement.Wpf.Models
{
    public class Patient
    {
        public int PatientId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string? Address { get; set; }
        public string PhoneNumber1 { get; set; } = string.Empty;
        public string? PhoneNumber2 { get; set; }
        /// <summary>
        /// The server keeps a date only and rejects a time part, so this goes out as "yyyy-MM-dd".
        /// </summary>
        [JsonPropertyName("dob"), JsonConverter(typeof(DateOnlyJsonConverter))]
        public DateTime? Dob { get; set; }
        public string? Gender { get; set; }
        public string? Email { get; set; }
    }

    public class PagedPatientResponse
    {
        public List<Patient> PatientMasterData { get; set; } = new();
        public int TotalCount { get; set; }
        public int PageNumber { get; set; }
        public int TotalPages { get; set; }
    }

    /// <summary>
    /// Reads any ISO date and writes the date part only.
    /// </summary>
    public class DateOnlyJsonConverter : JsonConverter<DateTime?>
    {
        public override DateTime? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => reader.GetDateTime();

        public override void Write(Utf8JsonWriter writer, DateTime? value, JsonSerializerOptions options)
            => writer.WriteStringValue(value!.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
    }
}
