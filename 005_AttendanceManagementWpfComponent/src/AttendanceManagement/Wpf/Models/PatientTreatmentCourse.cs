using System;

namespace AttendanceManagement.Wpf.Models
{
    /// <summary>
    /// A patient's treatment course (PatientTreatmentMasterGridDto). The open-courses route sends
    /// only Id and Label, which fill the same type.
    /// </summary>
    public class PatientTreatmentCourse
    {
        public int Id { get; set; }
        public string? Label { get; set; }
        public string? TreatmentName { get; set; }
        public DateOnly? StartDate { get; set; }
        public DateOnly? EndDate { get; set; }
        public int? TotalAmountOfTreatment { get; set; }
        public int? AmountPaidByPatient { get; set; }
        public int? BalanceDue { get; set; }
        public bool? CloseTreatment { get; set; }
        public bool TreatmentHasImage { get; set; }
    }

    /// <summary>
    /// An entry of the treatment catalogue (GET /api/Treatment).
    /// </summary>
    public class TreatmentCatalogItem
    {
        public int Id { get; set; }
        public string TreatmentName { get; set; } = string.Empty;
        public bool IsDeleted { get; set; }
        public int? Cost { get; set; }
    }

    /// <summary>
    /// The latest treatment of a course (PatientTreatmentResponseDto). Treatments holds the
    /// catalogue ids joined by commas, e.g. "7,3".
    /// </summary>
    public class PatientTreatmentPrefill
    {
        public int Id { get; set; }
        public int PatientVisitId { get; set; }
        public string? DoctorComment { get; set; }
        public string? PatientFeedback { get; set; }
        public string? Allergies { get; set; }
        public string? MapXray { get; set; }
        public string? MapPrescription { get; set; }
        public string? Treatments { get; set; }
    }
}
