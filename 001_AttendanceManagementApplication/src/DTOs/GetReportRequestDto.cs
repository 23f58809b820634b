namespace AttendanceManagement.Application.DTOs
{
    /// <summary>
    /// Inclusive date range for the treatment income report.
    /// </summary>
    public class GetReportRequestDto
    {
        public DateOnly StartDate { get; set; }
        public DateOnly EndDate { get; set; }
    }

    public class GetReportResponseDto
    {
        public List<ReportItemDto> Items { get; set; } = new();
    }
}
