/*
 * Dialog that ties an NFC card to one employee. When the window loads, an NfcReaderService is
 * started. Each non-empty card UID it reports is kept as the pending card and enables the Map Card
 * button. Clicking posts the UID and employee id to the NFC map endpoint with the session's bearer
 * token. The outcome is shown in a coloured result panel. On success CardMappedSuccessfully is
 * set, so the caller can read it after ShowDialog returns. The reader is stopped and dropped when
 * the window closes.
 */
using AttendanceManagement.Wpf.Security;
using AttendanceManagement.Wpf.Services;
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;

namespace AttendanceManagement.Wpf.Components
{
    /// <summary>Window to map an employee to an NFC card by tapping. Call ShowDialog(); then read CardMappedSuccessfully.</summary>
    public partial class MapEmployeeCardWindow : Window
    {
        private readonly int _empId;
        private readonly string _empName;
        /// <summary>
        /// Null before Window_Loaded and again after Window_Closed.
        /// </summary>
        private NfcReaderService? _nfcService;
        /// <summary>
        /// Latest tapped UID not yet mapped. It is cleared after a successful mapping, which is
        /// what keeps the button off afterwards.
        /// </summary>
        private string? _lastCardUid;
        /// <summary>
        /// Makes the card handler ignore a UID that arrives while a previous one is still being
        /// applied.
        /// </summary>
        private bool _isProcessing;

        /// <summary>True if card was successfully mapped (only set when dialog closes with success).</summary>
        public bool CardMappedSuccessfully { get; private set; }

        public MapEmployeeCardWindow(int empId, string empName)
        {
            InitializeComponent();
            _empId = empId;
            _empName = empName;
            TxtEmployeeName.Text = $"Employee: {empName} (ID: {empId})";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A fresh reader is created on each load, and both events are wired before Start so no
            // early status or card is missed.
            _nfcService = new NfcReaderService();
            _nfcService.CardDetected += NfcService_CardDetected;
            _nfcService.StatusChanged += NfcService_StatusChanged;
            _nfcService.Start();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _nfcService?.Stop();
            _nfcService = null;
        }

        private void NfcService_StatusChanged(object? sender, string message)
        {
            if (TxtReaderStatus != null)
                TxtReaderStatus.Text = message;
        }

        /// <summary>
        /// A new tap replaces any earlier pending UID, hides the previous result and makes the card
        /// mappable again.
        /// </summary>
        private void NfcService_CardDetected(object? sender, string cardUid)
        {
            if (string.IsNullOrEmpty(cardUid) || _isProcessing) return;
            _isProcessing = true;
            try
            {
                _lastCardUid = cardUid;
                TxtLastUid.Text = "Card detected: " + cardUid;
                TxtLastUid.Visibility = Visibility.Visible;
                ResultPanel.Visibility = Visibility.Collapsed;
                BtnMapCard.IsEnabled = true;
            }
            finally
            {
                _isProcessing = false;
            }
        }

        /// <summary>
        /// A bearer header is added only when a token exists. The caller owns and disposes the
        /// returned client.
        /// </summary>
        private HttpClient CreateClient()
        {
            var client = new HttpClient();
            if (!string.IsNullOrEmpty(AuthSession.JwtToken))
                client.DefaultRequestHeaders.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);
            return client;
        }

        private async void MapCard_Click(object sender, RoutedEventArgs e)
        {
            // Guards against a click before any card has been tapped.
            if (string.IsNullOrEmpty(_lastCardUid))
            {
                MessageBox.Show("No card detected. Tap a card first.", "Map Card", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // The button stays off while the request runs, and comes back on only while an
            // unmapped card is still waiting.
            BtnMapCard.IsEnabled = false;
            try
            {
                using var client = CreateClient();
                // The camelCase policy leaves these already-lowercase names unchanged, giving
                // {"cardUid":…,"empId":…}.
                var body = new { cardUid = _lastCardUid, empId = _empId };
                var json = JsonSerializer.Serialize(body, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase });
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(Config.ApiConfig.Endpoints.NfcMap, content);

                // Checked before the success branch, so a locally expired session is handled even
                // after a 2xx reply. On this early return, _lastCardUid is still set, so the
                // finally block turns the button back on.
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized || AuthSession.IsExpired())
                {
                    AuthSession.HandleSessionExpired();
                    return;
                }

                if (response.IsSuccessStatusCode)
                {
                    // Clearing _lastCardUid makes the finally block leave the button disabled
                    // until another card is tapped.
                    CardMappedSuccessfully = true;
                    ShowResult("Card mapped successfully to " + _empName + ".", false);
                    BtnMapCard.IsEnabled = false;
                    _lastCardUid = null;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    // A BadRequest body is shown trimmed, or a fixed explanation is shown when the
                    // body is blank.
                    var errorContent = await response.Content.ReadAsStringAsync();
                    var message = string.IsNullOrWhiteSpace(errorContent) ? "Invalid request or employee does not exist." : errorContent.Trim();
                    ShowResult(message, true);
                }
                else
                {
                    var errorContent = await response.Content.ReadAsStringAsync();
                    // For other failures, the trimmed body is shown, or the status enum name when
                    // the body is blank.
                    ShowResult(string.IsNullOrWhiteSpace(errorContent) ? response.StatusCode.ToString() : errorContent.Trim(), true);
                }
            }
            catch (Exception ex)
            {
                // The pending UID is kept, so the button is re-enabled below and the user can
                // retry.
                MessageBox.Show("Request failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                BtnMapCard.IsEnabled = _lastCardUid != null;
            }
        }

        /// <summary>
        /// Red text marks an error and green text marks success. The panel stays visible until the
        /// next card detection hides it.
        /// </summary>
        private void ShowResult(string message, bool isError)
        {
            TxtResult.Text = message;
            TxtResult.Foreground = isError
                ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkRed)
                : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkGreen);
            ResultPanel.Visibility = Visibility.Visible;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
