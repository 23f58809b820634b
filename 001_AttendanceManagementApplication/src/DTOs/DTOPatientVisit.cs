/*
 * One patient visit for display, pairing the patient's name and card UID with the visit's date,
 * time, amounts and a HasTreatment flag.
 */
#nullable disable
namespace AttendanceManagement.Application.DTOs
{
    public class DTOPatientVisit
    {
        public int Id { get; set; }
        public int PatientId { get; set; }
        public string? PatientName { get; set; }
        public string? CardUid { get; set; }
        public DateOnly VisitDate { get; set; }
        public TimeSpan VisitTime { get; set; }
        public int TotalAmount { get; set; }
        public int ReceivedAmount { get; set; }
        public int Balance { get; set; }
        public bool HasTreatment { get; set; }
    }
}
