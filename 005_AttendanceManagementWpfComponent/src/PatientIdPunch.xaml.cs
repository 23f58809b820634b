/*
 * Records a patient visit from a typed numeric patient ID and shows the server's answer in a
 * colored result panel. The ID goes in the URL and the request has no body. Punch_Click makes the
 * whole round trip. PatientIdBox_KeyDown sends Enter down the same path, and ShowResult is the one
 * place that fills the result panel.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Security;

namespace AttendanceManagement.Wpf.Components
{
    /// <summary>
    /// Records a patient visit from a typed patient ID, for patients without a card.
    /// </summary>
    public partial class PatientIdPunch : UserControl
    {
        /// <summary>
        /// Case-insensitive, so JSON property names that differ from the model's only in case still
        /// bind.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

        public PatientIdPunch()
        {
            InitializeComponent();
        }

        private async void Punch_Click(object sender, RoutedEventArgs e)
        {
            // The Enter key calls this handler directly and skips the disabled button, so this
            // check drops a second Enter while a request is still running.
            if (!BtnPunch.IsEnabled) return;
            // Only a whole number passes. For example, " 42 " is trimmed to 42, while "" or "4a"
            // shows the prompt and sends nothing.
            if (!int.TryParse(PatientIdBox.Text?.Trim(), out var patientId))
            {
                MessageBox.Show("Please enter a valid Patient ID.", "Patient ID required", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            BtnPunch.IsEnabled = false;
            try
            {
                using var client = new HttpClient();
                if (!string.IsNullOrEmpty(AuthSession.JwtToken))
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);
                var response = await client.PostAsync(ApiConfig.Endpoints.PatientVisitByPatientId(patientId), null);
                // A 401, or a token that has lapsed locally, goes to session-expiry handling and
                // shows no result. The finally block still re-enables the button.
                if (response.StatusCode == HttpStatusCode.Unauthorized || AuthSession.IsExpired())
                {
                    AuthSession.HandleSessionExpired();
                    return;
                }
                var json = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    // The server's error text is shown as it came. An empty body falls back to the
                    // status name, for example "NotFound".
                    ShowResult(string.IsNullOrWhiteSpace(json) ? response.StatusCode.ToString() : json, isError: true);
                    return;
                }
                var visit = JsonSerializer.Deserialize<PatientVisitItem>(json, JsonOptions);
                // A body of JSON null deserializes to null and gets the plain message. The
                // backslash-escaped colons print as literal colons in the time.
                ShowResult(visit == null
                    ? "Visit recorded."
                    : $"Visit {visit.Id} recorded for {visit.PatientName} (patient {visit.PatientId}) on {visit.VisitDate} at {visit.VisitTime:hh\\:mm\\:ss}.");
                // The box is cleared only on success, so a rejected ID stays in place for
                // correction.
                PatientIdBox.Clear();
            }
            catch (Exception ex)
            {
                // Network and parse failures appear in a dialog, not in the result panel.
                MessageBox.Show("Request failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                BtnPunch.IsEnabled = true;
            }
        }

        private void PatientIdBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                Punch_Click(sender, e);
        }

        private void ShowResult(string message, bool isError = false)
        {
            TxtResult.Text = message;
            // Dark red marks an error and dark green a recorded visit.
            TxtResult.Foreground = new SolidColorBrush(isError ? Colors.DarkRed : Colors.DarkGreen);
            ResultPanel.Visibility = Visibility.Visible;
        }
    }
}
