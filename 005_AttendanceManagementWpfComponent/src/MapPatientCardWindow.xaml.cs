/*
 * Dialog that ties an NFC card to one patient. When the window loads, an NfcReaderService is
 * started and reports card UIDs. The latest UID is kept as the pending card and enables the Map
 * Card button. Clicking posts the UID and patient id, with the session's bearer token, to the
 * patient NFC map endpoint. Each outcome branch sets the button state itself, and every failure
 * path except session expiry appends an entry to a daily log file under a fixed directory on the
 * C: drive. CardMappedSuccessfully tells the caller, after ShowDialog returns, whether any mapping
 * succeeded. The reader is stopped and released when the window closes.
 */
using AttendanceManagement.Wpf.Security;
using AttendanceManagement.Wpf.Services;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;

namespace AttendanceManagement.Wpf.Components
{
    /// <summary>Window to map a patient to an NFC card by tapping. Call ShowDialog(); then read CardMappedSuccessfully.</summary>
    public partial class MapPatientCardWindow : Window
    {
        private readonly int _patientId;
        private readonly string _patientName;
        /// <summary>
        /// Null before Window_Loaded and again after Window_Closed.
        /// </summary>
        private NfcReaderService? _nfcService;
        /// <summary>
        /// Pending UID from the latest tap. It is set to null only after a successful mapping, so
        /// failures can still log it and the user can retry.
        /// </summary>
        private string? _lastCardUid;
        /// <summary>
        /// Causes any UID that arrives while a previous one is being applied to be skipped.
        /// </summary>
        private bool _isProcessing;

        /// <summary>True if card was successfully mapped (only set when dialog closes with success).</summary>
        public bool CardMappedSuccessfully { get; private set; }

        public MapPatientCardWindow(int patientId, string patientName)
        {
            InitializeComponent();
            _patientId = patientId;
            _patientName = patientName;
            TxtPatientName.Text = $"Patient: {patientName} (ID: {patientId})";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Events are subscribed before Start so no status or card event is missed.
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
        /// An empty UID is ignored. A new tap replaces the pending UID and hides the previous
        /// result.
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
        /// The header is set only when a token exists; the caller disposes the client.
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
            if (string.IsNullOrEmpty(_lastCardUid))
            {
                MessageBox.Show("No card detected. Tap a card first.", "Map Card", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // There is no finally block here, so each branch below decides whether the button
            // comes back on.
            BtnMapCard.IsEnabled = false;
            try
            {
                using var client = CreateClient();
                // Serialises to {"cardUid":…,"patientId":…}; the camelCase policy leaves these
                // names as written.
                var body = new { cardUid = _lastCardUid, patientId = _patientId };
                var json = JsonSerializer.Serialize(body, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase });
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(Config.ApiConfig.Endpoints.PatientNfcMap, content);

                // A locally expired session is handled even when the server answered 2xx. This
                // path writes no log entry.
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized || AuthSession.IsExpired())
                {
                    AuthSession.HandleSessionExpired();
                    BtnMapCard.IsEnabled = true;
                    return;
                }

                if (response.IsSuccessStatusCode)
                {
                    CardMappedSuccessfully = true;
                    ShowResult("Card mapped successfully to " + _patientName + ".", false);
                    _lastCardUid = null;
                    // Keep Map Card disabled and window open so user can read success message.
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    var errorContent = await response.Content.ReadAsStringAsync();
                    var message = string.IsNullOrWhiteSpace(errorContent) ? "Invalid request or patient does not exist." : errorContent.Trim();
                    // Logged before the UI update, with the still-set card UID and the numeric
                    // status, for example "StatusCode: 400". The exception is built, never thrown,
                    // so it has no stack trace and that log line is skipped.
                    WriteErrorLogToFile("Map Card to Patient (API BadRequest)", new Exception(message), _patientId, _patientName, _lastCardUid, "StatusCode: " + (int)response.StatusCode);
                    ShowResult(message, true);
                    BtnMapCard.IsEnabled = true;
                }
                else
                {
                    var errorContent = await response.Content.ReadAsStringAsync();
                    // Unlike the BadRequest branch, the body is not trimmed. The status enum name
                    // is used only when the body is blank.
                    var ex = new Exception(string.IsNullOrWhiteSpace(errorContent) ? response.StatusCode.ToString() : errorContent);
                    WriteErrorLogToFile("Map Card to Patient (API Error)", ex, _patientId, _patientName, _lastCardUid, "StatusCode: " + (int)response.StatusCode);
                    ShowResult(ex.Message, true);
                    BtnMapCard.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // Logged without a status context, since no response is available here; the full
                // stack trace is recorded.
                WriteErrorLogToFile("Map Card to Patient", ex, _patientId, _patientName, _lastCardUid);
                MessageBox.Show("Request failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                BtnMapCard.IsEnabled = true;
            }
        }

        /// <summary>
        /// Appends a detailed error entry to C:\AttendanceManagementMapCardLogs\ for debugging.
        /// </summary>
        private static void WriteErrorLogToFile(string operation, Exception ex, int patientId, string patientName, string? cardUid, string? context = null)
        {
            try
            {
                const string logDir = @"C:\AttendanceManagementMapCardLogs";
                if (!Directory.Exists(logDir))
                    Directory.CreateDirectory(logDir);

                // One file per local calendar day, named with the yyyyMMdd pattern. Entries from
                // the same day pile up in the same file.
                var fileName = $"MapCard_Errors_{DateTime.Now:yyyyMMdd}.log";
                var filePath = Path.Combine(logDir, fileName);
                var sb = new StringBuilder();
                sb.AppendLine("----------------------------------------");
                sb.AppendLine($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}]");
                sb.AppendLine($"Operation: {operation}");
                if (!string.IsNullOrEmpty(context)) sb.AppendLine($"Context: {context}");
                // A null card UID is written as "(none)".
                sb.AppendLine($"PatientId: {patientId} | PatientName: {patientName} | CardUid: {cardUid ?? "(none)"}");
                sb.AppendLine($"Message: {ex.Message}");
                sb.AppendLine($"Exception Type: {ex.GetType().FullName}");
                if (!string.IsNullOrEmpty(ex.StackTrace))
                    sb.AppendLine($"StackTrace: {ex.StackTrace}");
                if (ex.InnerException != null)
                {
                    sb.AppendLine($"InnerException: {ex.InnerException.Message}");
                    if (!string.IsNullOrEmpty(ex.InnerException.StackTrace))
                        sb.AppendLine($"Inner StackTrace: {ex.InnerException.StackTrace}");
                }
                sb.AppendLine();
                // Creates the file on the first entry of the day and otherwise appends to it.
                File.AppendAllText(filePath, sb.ToString(), Encoding.UTF8);
            }
            catch
            {
                // Logging must not throw
            }
        }

        /// <summary>
        /// Red text marks an error and green text marks success. The panel is hidden again by the
        /// next card detection.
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
