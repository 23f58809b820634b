/*
 * Records a patient visit for each card tapped on a reader, using two requests: a lookup of the
 * card UID, then a punch that posts the UID as JSON. Loaded and Unloaded start and stop the reader
 * service. Its CardDetected event feeds NfcService_CardDetected, which passes the UID to
 * ProcessCardUidAsync and blocks overlapping taps through _isProcessing. Both requests share one
 * authorized client and the same session-expiry handling, and ShowResult fills the result panel.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Security;
using AttendanceManagement.Wpf.Services;

namespace AttendanceManagement.Wpf.Components
{
    /// <summary>
    /// Records a patient visit when a mapped card is tapped.
    /// </summary>
    public partial class PatientNfcPunch : UserControl
    {
        private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// A new service is created on each load and dropped on unload, so a control that is loaded
        /// again gets a fresh reader service.
        /// </summary>
        private NfcReaderService? _nfcService;
        /// <summary>
        /// True from the start of a tap until its requests finish. Only NfcService_CardDetected
        /// sets and clears it.
        /// </summary>
        private bool _isProcessing;

        public PatientNfcPunch()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _nfcService = new NfcReaderService();
            _nfcService.CardDetected += NfcService_CardDetected;
            _nfcService.StatusChanged += NfcService_StatusChanged;
            // The handlers are attached before Start, so events raised once the reader runs reach
            // this control.
            _nfcService.Start();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the reader when the control leaves the visual tree. Nulling the field lets the
            // next Loaded build a new one.
            _nfcService?.Stop();
            _nfcService = null;
        }

        private void NfcService_StatusChanged(object? sender, string message)
        {
            // Status updates are skipped while the text block is absent.
            if (TxtReaderStatus != null)
                TxtReaderStatus.Text = message;
        }

        private async void NfcService_CardDetected(object? sender, string cardUid)
        {
            // Taps are dropped while the previous one is still on the network.
            if (string.IsNullOrEmpty(cardUid) || _isProcessing) return;
            _isProcessing = true;
            try
            {
                // Shows the UID at once and hides the previous result, so an old outcome is not
                // read as this tap's.
                TxtLastUid.Text = "Last card: " + cardUid;
                TxtLastUid.Visibility = Visibility.Visible;
                ResultPanel.Visibility = Visibility.Collapsed;
                await ProcessCardUidAsync(cardUid);
            }
            finally
            {
                // Reset in finally, so a tap that throws cannot block every later tap.
                _isProcessing = false;
            }
        }

        private static HttpClient CreateClient()
        {
            var client = new HttpClient();
            // The token is read when the client is built, so each tap uses the token current at
            // that moment.
            if (!string.IsNullOrEmpty(AuthSession.JwtToken))
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);
            return client;
        }

        private async Task ProcessCardUidAsync(string cardUid)
        {
            try
            {
                using var client = CreateClient();
                // The lookup tells an unmapped card (404 with the server's text) from a mapped one.
                var resp = await client.GetAsync(ApiConfig.Endpoints.PatientVisitNfcPatient(cardUid));
                // Checked after each of the two requests. A 401 or a locally lapsed token ends the
                // tap through session-expiry handling and shows no result.
                if (resp.StatusCode == HttpStatusCode.Unauthorized || AuthSession.IsExpired())
                {
                    AuthSession.HandleSessionExpired();
                    return;
                }
                if (!resp.IsSuccessStatusCode)
                {
                    var body = await resp.Content.ReadAsStringAsync();
                    // Any non-success status, not only 404, ends the tap here without a punch. It
                    // shows the server's text, or the unmapped-card message when the body is
                    // blank.
                    ShowResult(string.IsNullOrWhiteSpace(body) ? "This card is not mapped to any patient." : body, isError: true);
                    return;
                }

                // The anonymous member name becomes the JSON property name, so the body is
                // {"cardUid": ...}.
                var punchContent = new StringContent(JsonSerializer.Serialize(new { cardUid }), Encoding.UTF8, "application/json");
                var punchResp = await client.PostAsync(ApiConfig.Endpoints.PatientVisitNfcPunch, punchContent);
                if (punchResp.StatusCode == HttpStatusCode.Unauthorized || AuthSession.IsExpired())
                {
                    AuthSession.HandleSessionExpired();
                    return;
                }
                var json = await punchResp.Content.ReadAsStringAsync();
                if (!punchResp.IsSuccessStatusCode)
                {
                    // Same display as for a failed lookup: the server's text, or the status name
                    // when the body is blank.
                    ShowResult(string.IsNullOrWhiteSpace(json) ? punchResp.StatusCode.ToString() : json, isError: true);
                    return;
                }
                var visit = JsonSerializer.Deserialize<PatientVisitItem>(json, JsonOptions);
                // A body of JSON null deserializes to null and gets the plain message.
                ShowResult(visit == null
                    ? "Visit recorded."
                    : $"Visit {visit.Id} recorded for {visit.PatientName} (patient {visit.PatientId}) on {visit.VisitDate} at {visit.VisitTime:hh\\:mm\\:ss}.");
            }
            catch (Exception ex)
            {
                // Failures of either request or of parsing show a dialog. The caller's finally
                // block still clears _isProcessing.
                MessageBox.Show("Request failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ShowResult(string message, bool isError = false)
        {
            TxtResult.Text = message;
            TxtResult.Foreground = new SolidColorBrush(isError ? Colors.DarkRed : Colors.DarkGreen);
            ResultPanel.Visibility = Visibility.Visible;
        }
    }
}
