using System.Collections.Generic;

namespace AttendanceManagement.Wpf.Models
{
    /// <summary>
    /// The values follow the order of the report type combo.
    /// </summary>
    public enum ReportType
    {
        IncomeReport = 0,
        TreatmentReport = 1,
        PatientReport = 2
    }

    /// <summary>
    /// Both dates as "yyyy-MM-dd", inclusive.
    /// </summary>
    public class GetReportRequest
    {
        public string StartDate { get; set; } = string.Empty;
        public string EndDate { get; set; } = string.Empty;
    }

    public class GetReportResponse
    {
        public List<TreatmentReportItem> Items { get; set; } = new();
    }

    public class TreatmentReportItem
    {
        public string Treatment { get; set; } = string.Empty;
        public int Count { get; set; }
        public int Patients { get; set; }
        public int TotalIncome { get; set; }
    }
}
