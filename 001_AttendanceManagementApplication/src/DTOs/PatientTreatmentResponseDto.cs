/*
 * Full treatment record for a visit, used as repository input and output and for prefilling a form
 * from a treatment master record.
 */
namespace AttendanceManagement.Application.DTOs
{
    public class PatientTreatmentResponseDto
    {
        public int Id { get; set; }
        public int PatientVisitId { get; set; }
        public string? DoctorComment { get; set; }
        public string? PatientFeedback { get; set; }
        public string? Allergies { get; set; }
        /// <summary>
        /// Plain strings here, where the create and update forms carry IFormFile uploads for the
        /// X-ray and prescription.
        /// </summary>
        public string? MapXray { get; set; }
        public string? MapPrescription { get; set; }
        public string? XrayFileName { get; set; }
        public string? PrescriptionFileName { get; set; }
        public string? Treatments { get; set; }
        public int? TotalAmount { get; set; }
        public int? ReceivedAmount { get; set; }
        public int? PatientTreatmentId { get; set; }
        public bool? CloseTreatment { get; set; }

        // From PatientVisit
        public int? VisitTotalAmount { get; set; }
        public int? VisitReceivedAmount { get; set; }
        public int? VisitBalance { get; set; }
    }
}
