/*
 * Result shapes for dashboard queries: monthly patient counts, per-day counts, treatment shares
 * and a quick-view summary of totals.
 */
namespace AttendanceManagement.Application.DTOs
{
    public class PatientsVisitedByMonthDto
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int PatientCount { get; set; }
    }

    public class DayCountDto
    {
        /// <summary>
        /// Day of the month within the year and month the per-day query was called with.
        /// </summary>
        public int Day { get; set; }
        public int Count { get; set; }
    }

    public class TreatmentShareDto
    {
        public string TreatmentName { get; set; } = string.Empty;
        public int Count { get; set; }
        public double Percentage { get; set; }
    }

    public class DashboardQuickViewDto
    {
        public int TotalPatients { get; set; }
        public int PatientsVisitedThisMonth { get; set; }
        public int TotalVisitsThisMonth { get; set; }
        /// <summary>
        /// Kept under its own name, OPDs, beside the visit and patient totals.
        /// </summary>
        public int OPDs { get; set; }
        public int OpenTreatments { get; set; }
        public int ClosedTreatmentsThisMonth { get; set; }
    }
}
