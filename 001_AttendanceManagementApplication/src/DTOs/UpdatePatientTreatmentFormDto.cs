/*
 * Form fields for editing an existing treatment record identified by Id, with optional new
 * uploads.
 */
using Microsoft.AspNetCore.Http;

namespace AttendanceManagement.Application.DTOs
{
    public class UpdatePatientTreatmentFormDto
    {
        public int Id { get; set; }
        public int PatientVisitId { get; set; }
        public string? DoctorComment { get; set; }
        public string? PatientFeedback { get; set; }
        public string? Allergies { get; set; }
        public string? Treatments { get; set; }
        /// <summary>
        /// Carried as one string each; unlike the create form, this form has these fields and no
        /// MapPrescription field.
        /// </summary>
        public string? ExistingXrayFileNames { get; set; }
        public string? ExistingPrescriptionFileNames { get; set; }
        public IFormFile? XrayFile { get; set; }
        public IFormFile? PrescriptionFile { get; set; }
        public int? TotalAmount { get; set; }
        public int? ReceivedAmount { get; set; }
        public int? PatientTreatmentId { get; set; }
        public bool? CloseTreatment { get; set; }
    }
}
