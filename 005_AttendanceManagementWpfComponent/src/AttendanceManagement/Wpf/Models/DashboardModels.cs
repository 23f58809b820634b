/*
 * Plain data holders for the dashboard: a set of summary counts, patient counts per year and
 * month, counts per day, and per-treatment counts with a percentage.
 */
namespace AttendanceManagement.Wpf.Models
{
    public class DashboardQuickViewDto
    {
        public int TotalPatients { get; set; }
        public int PatientsVisitedThisMonth { get; set; }
        public int TotalVisitsThisMonth { get; set; }
        public int OPDs { get; set; }
        public int OpenTreatments { get; set; }
        public int ClosedTreatmentsThisMonth { get; set; }
    }

    public class PatientsVisitedByMonthItem
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int PatientCount { get; set; }
    }

    public class DayCountItem
    {
        public int Day { get; set; }
        public int Count { get; set; }
    }

    public class TreatmentByTypeItem
    {
        public string TreatmentName { get; set; } = string.Empty;
        public int Count { get; set; }
        public double Percentage { get; set; }
    }
}
