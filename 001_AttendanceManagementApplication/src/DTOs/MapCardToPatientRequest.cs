namespace AttendanceManagement.Application.DTOs
{
    /// <summary>
    /// Binds one card UID to one patient; see MapCardResult for the possible outcomes.
    /// </summary>
    public class MapCardToPatientRequest
    {
        public string CardUid { get; set; } = string.Empty;
        public int PatientId { get; set; }
    }
}
