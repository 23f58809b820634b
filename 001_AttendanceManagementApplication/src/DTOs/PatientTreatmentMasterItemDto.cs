/*
 * Id and label pair, returned for a patient's open treatments.
 */
namespace AttendanceManagement.Application.DTOs
{
    public class PatientTreatmentMasterItemDto
    {
        public int Id { get; set; }
        public string? Label { get; set; }
    }
}
