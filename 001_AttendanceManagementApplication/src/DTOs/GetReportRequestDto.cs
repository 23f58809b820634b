/*
 * Request and response for a report over a date range: income totals, patient count and
 * per-treatment rows.
 */
namespace AttendanceManagement.Application.DTOs
{
    public class GetReportRequestDto
    {
        public DateOnly StartDate { get; set; }
        public DateOnly EndDate { get; set; }
    }

    public class GetReportResponseDto
    {
        /// <summary>
        /// Constant a repository can assign to DataSource to label where the figures came from.
        /// </summary>
        public const string DataSourceEfCoreFallback = "EfCoreFallback";
        public decimal PortionsIncome { get; set; }
        public int PatientCount { get; set; }
        public int PatientIncome { get; set; }
        public string? DataSource { get; set; }
        public List<ReportItemDto> Items { get; set; } = new();
    }
}
