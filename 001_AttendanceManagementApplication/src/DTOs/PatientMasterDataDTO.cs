/*
 * Patient master data exchanged with the patient repository, which takes it as input when adding a
 * patient.
 */
namespace AttendanceManagement.Application.DTOs
{
    public class PatientMasterDataDTO
    {
        public int PatientId { get; set; }
        public string? Name { get; set; }
        public string? PhoneNumber1 { get; set; }
        public string? Address { get; set; }
        public string? PhoneNumber2 { get; set; }
        /// <summary>
        /// Age is held apart from DOB, and DOB is optional, so nothing here keeps the two in step.
        /// </summary>
        public int Age { get; set; }
        public DateOnly? DOB { get; set; }
        public string? Gender { get; set; }
        public string? Email { get; set; }
        public string? CardUid { get; set; }
    }
}
