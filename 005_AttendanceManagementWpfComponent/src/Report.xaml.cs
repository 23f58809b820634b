/*
 * Generates a date-ranged report by posting the chosen start and end dates to the report endpoint,
 * then shows the returned rows in a grid along with summed totals. The constructor fills the
 * report-type combo, defaults the range to the first of the current month through today, and shows
 * the placeholder message. Changing the report type only toggles which columns and totals are
 * visible, without fetching again. GenerateReport_Click checks the dates, disables its button
 * while the request runs, hands 401 or expired sessions to AuthSession, and reapplies the selected
 * type's layout once data arrives.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Security;

namespace AttendanceManagement.Wpf.Components
{
    public partial class Report : UserControl
    {
        /// <summary>Pass to JSON when serializing with Text.Json.</summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        /// <summary>Display names for report type combo (Income, Treatment, Patient). Order must match ReportType enum.</summary>
        private static readonly string[] ReportTypeDisplayNames =
            { "Income Report", "Treatment Report", "Patient Report" };

        public Report()
        {
            InitializeComponent();
            ReportTypeCombo.ItemsSource = ReportTypeDisplayNames;
            ReportTypeCombo.SelectedIndex = 0;
            var today = DateTime.Today;
            // Day 1 of the current month is the default start, so opening the control mid-month
            // covers the 1st through today.
            DatePickerStart.SelectedDate = new DateTime(today.Year, today.Month, 1);
            DatePickerEnd.SelectedDate = today;
            // Until a report is generated, the grid and the totals stay hidden behind the
            // placeholder text.
            ShowMessageState(placeholder: true);
        }

        private ReportType GetSelectedReportType()
        {
            var idx = ReportTypeCombo.SelectedIndex;
            // Indexes outside 0..2, such as -1 when nothing is selected, fall back to
            // IncomeReport; the cast depends on the enum order matching ReportTypeDisplayNames.
            return idx >= 0 && idx <= 2 ? (ReportType)idx : ReportType.IncomeReport;
        }

        private void ReportTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only visibility changes here; the loaded rows and totals are kept, and no new
            // request is sent.
            ApplyReportType(GetSelectedReportType());
        }

        /// <summary>Show only columns relevant to selected type and the total fields for that type; hide rest.</summary>
        private void ApplyReportType(ReportType type)
        {
            // Does nothing if the grid has fewer than the four columns indexed below.
            if (ReportGrid.Columns.Count < 4) return;
            // Column map: 0 is always shown, 1 (count) is shown for Income and Treatment, 2
            // (patients) for Patient only, and 3 (total income) for Income only; for example,
            // TreatmentReport shows columns 0 and 1 and only TxtSumCount.
            var showCount = type == ReportType.IncomeReport || type == ReportType.TreatmentReport;
            var showPatients = type == ReportType.PatientReport;
            var showTotalIncome = type == ReportType.IncomeReport;

            ReportGrid.Columns[0].Visibility = Visibility.Visible;
            ReportGrid.Columns[1].Visibility = showCount ? Visibility.Visible : Visibility.Collapsed;
            ReportGrid.Columns[2].Visibility = showPatients ? Visibility.Visible : Visibility.Collapsed;
            ReportGrid.Columns[3].Visibility = showTotalIncome ? Visibility.Visible : Visibility.Collapsed;

            TxtSumCount.Visibility = showCount ? Visibility.Visible : Visibility.Collapsed;
            TxtSumPatients.Visibility = showPatients ? Visibility.Visible : Visibility.Collapsed;
            TxtSumTotalIncome.Visibility = showTotalIncome ? Visibility.Visible : Visibility.Collapsed;
        }

        private void DatePicker_Changed(object? sender, SelectionChangedEventArgs e)
        {
            // Applies only when both dates are set; if start moves past end, end is pulled up to
            // start, giving a one-day range instead of an inverted one.
            if (DatePickerStart.SelectedDate.HasValue && DatePickerEnd.SelectedDate.HasValue &&
                DatePickerStart.SelectedDate.Value > DatePickerEnd.SelectedDate.Value)
                DatePickerEnd.SelectedDate = DatePickerStart.SelectedDate;
        }

        private HttpClient CreateClient()
        {
            // The bearer header is added only when a token exists, so without one the request goes
            // out with no Authorization header.
            var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
            if (!string.IsNullOrEmpty(AuthSession.JwtToken))
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);
            return client;
        }

        private void ShowMessageState(bool placeholder, bool noData = false)
        {
            // Returns early if the named message element is not available, which also skips hiding
            // the grid.
            if (MessageText == null) return;
            MessageText.Visibility = Visibility.Visible;
            ReportGrid.Visibility = Visibility.Collapsed;
            if (SumBorder != null) SumBorder.Visibility = Visibility.Collapsed;
            // placeholder wins over noData when both are true; if both are false, the generic
            // prompt is shown.
            if (placeholder)
                MessageText.Text = "Select a date range and click Generate Report to view treatment report.";
            else if (noData)
                MessageText.Text = "No report data for the selected date range.";
            else
                MessageText.Text = "Select a date range and click Generate Report.";
        }

        private async void GenerateReport_Click(object sender, RoutedEventArgs e)
        {
            var startDate = DatePickerStart.SelectedDate;
            var endDate = DatePickerEnd.SelectedDate;

            if (!startDate.HasValue || !endDate.HasValue)
            {
                MessageBox.Show("Please select both Start Date and End Date.", "Report", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Equal dates pass this check, so a single-day report is allowed.
            if (startDate.Value > endDate.Value)
            {
                MessageBox.Show("Start Date must not be after End Date.", "Report", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The finally block re-enables the button on every exit path, including the early
            // returns inside the try.
            BtnGenerateReport.IsEnabled = false;

            try
            {
                // Dates are formatted with the invariant culture as yyyy-MM-dd, so the time of day
                // is dropped and the user's locale has no effect.
                var request = new GetReportRequest
                {
                    StartDate = startDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    EndDate = endDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                };
                var json = JsonSerializer.Serialize(request, JsonOptions);
                using var client = CreateClient();
                using var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(ApiConfig.Endpoints.GetReport, content);

                // Expiry is checked even on non-401 responses, so a response that arrives after
                // the session has lapsed is discarded and nothing is displayed.
                if (response.StatusCode == HttpStatusCode.Unauthorized || AuthSession.IsExpired())
                {
                    AuthSession.HandleSessionExpired();
                    return;
                }

                if (!response.IsSuccessStatusCode)
                {
                    // The server's error body is shown as-is next to the status code.
                    var errorText = await response.Content.ReadAsStringAsync();
                    MessageBox.Show($"Report request failed: {response.StatusCode}. {errorText}", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var responseText = await response.Content.ReadAsStringAsync();
                var responseData = JsonSerializer.Deserialize<GetReportResponse>(responseText, JsonOptions);
                // A null response or null Items is treated as an empty list, which leads to the
                // no-data message.
                var items = responseData?.Items ?? new List<TreatmentReportItem>();

                if (items.Count == 0)
                {
                    ShowMessageState(placeholder: false, noData: true);
                    return;
                }

                MessageText.Visibility = Visibility.Collapsed;
                ReportGrid.Visibility = Visibility.Visible;
                ReportGrid.ItemsSource = items;
                // Totals are summed over every row whatever the report type; for example, rows
                // with Count 2 and 3 give TxtSumCount "5". ApplyReportType then decides which
                // totals are visible.
                int totalCount = 0, totalPatients = 0, totalIncome = 0;
                foreach (var item in items)
                {
                    totalCount += item.Count;
                    totalPatients += item.Patients;
                    totalIncome += item.TotalIncome;
                }
                TxtSumCount.Text = totalCount.ToString();
                TxtSumPatients.Text = totalPatients.ToString();
                TxtSumTotalIncome.Text = totalIncome.ToString();
                SumBorder.Visibility = Visibility.Visible;
                // Run after the grid and totals become visible so the columns match the current
                // selection.
                ApplyReportType(GetSelectedReportType());
            }
            catch (Exception ex)
            {
                // Timeouts, network failures and JSON parse errors all end up here, and the grid
                // keeps whatever it showed before.
                MessageBox.Show("Error loading report: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                BtnGenerateReport.IsEnabled = true;
            }
        }
    }
}
