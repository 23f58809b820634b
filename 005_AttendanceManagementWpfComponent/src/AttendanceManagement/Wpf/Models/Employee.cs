namespace AttendanceManagement.Wpf.Models
{
    public class Employee
    {
        public int EmpId { get; set; }
        public string EmpName { get; set; } = string.Empty;
        public string PhoneNumber { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
    }

    /// <summary>
    /// The employee a card UID is mapped to.
    /// </summary>
    public class NfcEmployeeResponse
    {
        public int EmpId { get; set; }
    }

    /// <summary>
    /// A card punch; the times come as text such as "09:15:30", and PunchOutTime stays empty
    /// until the second punch of the day.
    /// </summary>
    public class AttendancePunchResponse
    {
        public string? EmpName { get; set; }
        public string? PunchInTime { get; set; }
        public string? PunchOutTime { get; set; }
    }
}
