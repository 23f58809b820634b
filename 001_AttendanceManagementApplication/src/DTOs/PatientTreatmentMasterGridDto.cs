/*
 * Row for a grid of a patient's treatment courses, returned by the treatment master repository for
 * a patient id.
 */
namespace AttendanceManagement.Application.DTOs
{
    public class PatientTreatmentMasterGridDto
    {
        public int Id { get; set; }
        public int? PatientId { get; set; }
        public int? TreatmentId { get; set; }
        public string? TreatmentName { get; set; }
        public DateOnly? StartDate { get; set; }
        public DateOnly? EndDate { get; set; }
        public int? TotalAmountOfTreatment { get; set; }
        public int? AmountPaidByPatient { get; set; }
        /// <summary>
        /// Carried as given; nothing here derives it from the total and paid amounts.
        /// </summary>
        public int? BalanceDue { get; set; }
        public string? Label { get; set; }
        public bool? CloseTreatment { get; set; }
        /// <summary>
        /// Non-nullable, unlike the other flags, so it is always true or false.
        /// </summary>
        public bool TreatmentHasImage { get; set; }
    }
}
