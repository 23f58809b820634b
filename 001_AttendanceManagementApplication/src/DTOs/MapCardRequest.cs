namespace AttendanceManagement.Application.DTOs
{
    /// <summary>
    /// Binds one card UID to one employee.
    /// </summary>
    public class MapCardRequest
    {
        public string CardUid { get; set; } = string.Empty;
        public int EmpId { get; set; }
    }
}
