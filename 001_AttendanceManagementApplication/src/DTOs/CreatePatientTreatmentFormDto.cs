/*
 * Holds the fields of a form that records a treatment against a patient visit, with optional X-ray
 * and prescription uploads bound as IFormFile.
 */
using Microsoft.AspNetCore.Http;

namespace AttendanceManagement.Application.DTOs
{
    public class CreatePatientTreatmentFormDto
    {
        public int PatientVisitId { get; set; }
        public string? DoctorComment { get; set; }
        public string? PatientFeedback { get; set; }
        public string? Allergies { get; set; }
        /// <summary>
        /// Nullable, so the form can be posted without an X-ray upload.
        /// </summary>
        public IFormFile? XrayFile { get; set; }
        public IFormFile? PrescriptionFile { get; set; }
        public string? MapPrescription { get; set; }
        public string? Treatments { get; set; }
        public int? TotalAmount { get; set; }
        public int? ReceivedAmount { get; set; }
        public int? PatientTreatmentId { get; set; }
        /// <summary>
        /// Nullable, so a missing value stays distinct from an explicit false.
        /// </summary>
        public bool? CloseTreatment { get; set; }
    }
}
