/*
 * One report row per treatment, with its count, patient count and total income.
 */
namespace AttendanceManagement.Application.DTOs
{
    public class ReportItemDto
    {
        public string Treatment { get; set; } = string.Empty;
        public int Count { get; set; }
        public int Patients { get; set; }
        public int TotalIncome { get; set; }
    }
}
