/*
 * Builds the absolute URLs the WPF client uses to call a REST API, all rooted at one base address.
 * Nested Endpoints members either return fixed paths or build query strings from optional
 * arguments. Free text is trimmed and percent-escaped with Uri.EscapeDataString, and dates use the
 * invariant culture so the output does not depend on the user's locale. No mutable state is held,
 * and each call builds a fresh string.
 */
using System;
using System.Globalization;

namespace AttendanceManagement.Wpf.Config
{
    public static class ApiConfig
    {
        /// <summary>
        /// Every endpoint below is built from this value, so changing the host or port here
        /// redirects every request. It is readonly and cannot be changed at run time.
        /// </summary>
        public static readonly string BaseUrl = "http://localhost:51100";

        public static class Endpoints
        {
            /// <summary>
            /// The integer becomes a path segment, e.g. 7 gives BaseUrl +
            /// "/api/EmployeeAttendance/7".
            /// </summary>
            public static string EmployeeAttendance(int employeeId) =>
                $"{BaseUrl}/api/EmployeeAttendance/{employeeId}";
            public static string GetRoles            => BaseUrl + "/api/Role";
            /// <summary>
            /// Parameters follow pageNumber and pageSize in a fixed order: showDeleted only when
            /// true, then cardUid, then search. Null, empty or whitespace-only text is skipped.
            /// Other text is trimmed and escaped, so a search of " a b " becomes
            /// "&amp;search=a%20b".
            /// </summary>
            public static string GetUsersPaged(int pageNumber, int pageSize, string search = null, bool showDeleted = false, string cardUid = null)
            {
                var url = $"{BaseUrl}/api/User/paged?pageNumber={pageNumber}&pageSize={pageSize}";
                if (showDeleted) url += "&showDeleted=true";
                if (!string.IsNullOrWhiteSpace(cardUid)) url += "&cardUid=" + Uri.EscapeDataString(cardUid.Trim());
                if (!string.IsNullOrWhiteSpace(search)) url += "&search=" + Uri.EscapeDataString(search.Trim());
                return url;
            }
            public static string CreateUser          => BaseUrl + "/api/User";
            public static string ChangePassword       => BaseUrl + "/api/User/change-password";
            public static string GetEmployees        => BaseUrl + "/api/Employee";
            /// <summary>
            /// With no usable card UID this returns the same URL as GetEmployees. Otherwise the
            /// trimmed, escaped UID is the only query parameter, which is why it starts with "?".
            /// </summary>
            public static string GetEmployeesWithCard(string cardUid = null)
            {
                var url = BaseUrl + "/api/Employee";
                if (!string.IsNullOrWhiteSpace(cardUid)) url += "?cardUid=" + Uri.EscapeDataString(cardUid.Trim());
                return url;
            }
            public static string GetDepartments      => BaseUrl + "/api/Department";
            public static string GetPatients          => BaseUrl + "/api/Patient";
            public static string GetPatientsPaged(int pageNumber, int pageSize, string search = null, string cardUid = null, bool showDeleted = false)
            {
                var url = $"{BaseUrl}/api/Patient/paged?pageNumber={pageNumber}&pageSize={pageSize}";
                if (showDeleted) url += "&showDeleted=true";
                // A card UID takes precedence: when it is present, both the search text and the
                // searchFields list are left out.
                if (!string.IsNullOrWhiteSpace(cardUid))
                    url += "&cardUid=" + Uri.EscapeDataString(cardUid.Trim());
                else
                {
                    if (!string.IsNullOrWhiteSpace(search))
                        url += "&search=" + Uri.EscapeDataString(search.Trim());
                    // Added whenever no card UID is given, even when search is empty.
                    url += "&searchFields=patientId,name,phoneNumber1";
                }
                return url;
            }
            public static string PatientNfcMap        => BaseUrl + "/api/PatientVisit/nfc/map";
            /// <summary>
            /// The cardUid is escaped but not trimmed, and a null value makes Uri.EscapeDataString
            /// throw ArgumentNullException.
            /// </summary>
            public static string PatientVisitNfcPatient(string cardUid) => BaseUrl + "/api/PatientVisit/nfc/patient?cardUid=" + Uri.EscapeDataString(cardUid);
            public static string PatientVisitNfcPunch => BaseUrl + "/api/PatientVisit/nfc/punch";
            public static string PatientVisitByPatientId(int patientId) => $"{BaseUrl}/api/PatientVisit/{patientId}";
            public static string GetPatientVisits     => BaseUrl + "/api/PatientVisit";
            public static string GetPatientVisitById(int visitId) => $"{BaseUrl}/api/PatientVisit/{visitId}";
            public static string GetPatientVisitsPaged(int pageNumber, int pageSize, int? patientId, DateTime? fromDate = null, DateTime? toDate = null)
            {
                var url = $"{BaseUrl}/api/PatientVisit/paged?pageNumber={pageNumber}&pageSize={pageSize}";
                if (patientId.HasValue) url += "&patientId=" + patientId.Value;
                // Only the date part is sent, and any time of day is dropped.
                if (fromDate.HasValue) url += "&fromDate=" + fromDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (toDate.HasValue) url += "&toDate=" + toDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                return url;
            }
            public static string PatientTreatment     => BaseUrl + "/api/PatientTreatment";
            public static string PatientTreatmentById(int id) => $"{BaseUrl}/api/PatientTreatment/{id}";
            public static string GetTreatments        => BaseUrl + "/api/Treatment";
            public static string DashboardQuickView => BaseUrl + "/api/Dashboard/QuickView";
            public static string DashboardPatientsVisitedByMonth => BaseUrl + "/api/Dashboard/PatientsVisitedByMonth";
            public static string DashboardPatientsVisitedByDay(int? year = null, int? month = null)
            {
                var url = BaseUrl + "/api/Dashboard/PatientsVisitedByDay";
                if (year.HasValue) url += "?year=" + year.Value;
                // The separator depends on whether a year was added: month 5 alone gives
                // "?month=5", while with a year it becomes "&month=5" after "?year=...".
                if (month.HasValue) url += (year.HasValue ? "&" : "?") + "month=" + month.Value;
                return url;
            }
            public static string DashboardOpdsByDay(int? year = null, int? month = null)
            {
                var url = BaseUrl + "/api/Dashboard/OpdsByDay";
                if (year.HasValue) url += "?year=" + year.Value;
                if (month.HasValue) url += (year.HasValue ? "&" : "?") + "month=" + month.Value;
                return url;
            }
            public static string DashboardOpenTreatmentsByType => BaseUrl + "/api/Dashboard/OpenTreatmentsByType";
            /// <summary>
            /// Builds the year/month query the same way as the two daily dashboard URLs above.
            /// </summary>
            public static string DashboardClosedTreatmentsByType(int? year = null, int? month = null)
            {
                var url = BaseUrl + "/api/Dashboard/ClosedTreatmentsByType";
                if (year.HasValue) url += "?year=" + year.Value;
                if (month.HasValue) url += (year.HasValue ? "&" : "?") + "month=" + month.Value;
                return url;
            }
            /// <summary>
            /// These pass the id as a query parameter, whereas the prefill URL puts it in the path.
            /// </summary>
            public static string PatientTreatmentMasterOpen(int patientId) => $"{BaseUrl}/api/PatientTreatmentMaster/open?patientId={patientId}";
            public static string PatientTreatmentMasterByPatient(int patientId) => $"{BaseUrl}/api/PatientTreatmentMaster/by-patient?patientId={patientId}";
            public static string PatientTreatmentMasterPrefill(int masterId) => $"{BaseUrl}/api/PatientTreatmentMaster/{masterId}/prefill";
            /// <summary>
            /// As in PatientVisitNfcPatient, the UID is escaped without trimming and must not be
            /// null.
            /// </summary>
            public static string NfcEmployee(string cardUid) =>
                BaseUrl + "/api/EmployeeAttendance/nfc/employee?cardUid=" + Uri.EscapeDataString(cardUid);
            public static string NfcMap             => BaseUrl + "/api/EmployeeAttendance/nfc/map";
            public static string NfcPunchEndpoint   => BaseUrl + "/api/EmployeeAttendance/nfc/punch";
            public static string GetReport          => BaseUrl + "/api/Report/GetReport";
            public static string Login              => BaseUrl + "/api/Auth/login";
            /// <summary>
            /// This is a field, so its string is built once when the type is initialised, while the
            /// properties above rebuild theirs on each access. Because BaseUrl is readonly, both
            /// give the same text.
            /// </summary>
            public static string Signup             = $"{BaseUrl}/api/Auth/register";
        }
    }
}
