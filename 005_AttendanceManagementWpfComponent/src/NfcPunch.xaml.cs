/*
 * Listens for NFC card taps, looks each card up on the attendance API, and records a punch when
 * the card belongs to an employee. On load it starts an NfcReaderService and routes its
 * CardDetected and StatusChanged events into the control, and on unload it stops that service. A
 * tap goes through NfcService_CardDetected to ProcessCardUidAsync, which calls PunchByCardUid on a
 * successful lookup; on a 404 it stores the UID in _lastCardUidForMap so MapCard_Click and then
 * PunchAfterMap_Click can map and punch that same card. AllowMapping decides whether the mapping
 * UI is ever offered, and every request carries the session's JWT when one is set.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Security;
using AttendanceManagement.Wpf.Services;

namespace AttendanceManagement.Wpf.Components
{
    public partial class NfcPunch : UserControl
    {
        /// <summary>
        /// Read at load to hide the mapping UI and again on each tap and map click, so a later
        /// change affects tap handling but not the initial hiding.
        /// </summary>
        public bool AllowMapping { get; set; }
        /// <summary>
        /// UID of the last card whose lookup returned 404; set in ProcessCardUidAsync, read by both
        /// mapping buttons, and cleared only after the post-map punch.
        /// </summary>
        private string? _lastCardUidForMap;
        private NfcReaderService? _nfcService;
        /// <summary>
        /// Gate that drops taps arriving while an earlier tap's requests are still running, rather
        /// than queueing them.
        /// </summary>
        private bool _isProcessing;

        public NfcPunch()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A fresh reader is built on every load, because Unloaded stops and discards the
            // previous one.
            _nfcService = new NfcReaderService();
            _nfcService.CardDetected += NfcService_CardDetected;
            _nfcService.StatusChanged += NfcService_StatusChanged;
            _nfcService.Start();

            // Employee-only punch mode: hide all mapping UI
            if (!AllowMapping)
            {
                MapCardPanel.Visibility = Visibility.Collapsed;
                BtnPunchAfterMap.Visibility = Visibility.Collapsed;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _nfcService?.Stop();
            _nfcService = null;
        }

        private void NfcService_StatusChanged(object? sender, string message)
        {
            if (TxtReaderStatus != null)
                TxtReaderStatus.Text = message;
        }

        private async void NfcService_CardDetected(object? sender, string cardUid)
        {
            // Empty UIDs and taps during processing are ignored; the finally block reopens the
            // gate even if processing throws.
            if (string.IsNullOrEmpty(cardUid) || _isProcessing) return;
            _isProcessing = true;
            try
            {
                TxtLastUid.Text = "Last card: " + cardUid;
                TxtLastUid.Visibility = Visibility.Visible;
                // Clears the previous tap's result, map form and punch button so stale output is
                // not shown during the new lookup.
                MapCardPanel.Visibility = Visibility.Collapsed;
                ResultPanel.Visibility = Visibility.Collapsed;
                BtnPunchAfterMap.Visibility = Visibility.Collapsed;

                await ProcessCardUidAsync(cardUid);
            }
            finally
            {
                _isProcessing = false;
            }
        }

        private HttpClient CreateAuthenticatedClient()
        {
            // A new client per operation; callers dispose it with using. With no token the request
            // goes out anonymous and the server's 401 is routed to HandleUnauthorized.
            var client = new HttpClient();
            var token = AuthSession.JwtToken;
            if (!string.IsNullOrEmpty(token))
                client.DefaultRequestHeaders.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            return client;
        }

        private void HandleUnauthorized()
        {
            // With a token present, a 401 means the token was rejected, so session expiry handling
            // takes over; without one the user is simply not logged in and gets an inline message
            // instead.
            if (!string.IsNullOrEmpty(AuthSession.JwtToken))
            {
                AuthSession.HandleSessionExpired();
                return;
            }

            // Employee punch mode: not a crash-worthy error, just prompt login.
            ShowResult("Please log in to record attendance.", isError: true);
            ResultPanel.Visibility = Visibility.Visible;
        }

        private async Task ProcessCardUidAsync(string cardUid)
        {
            try
            {
                using var client = CreateAuthenticatedClient();
                // The lookup has four outcomes handled in order: 401, success, 404, and anything
                // else.
                var resp = await client.GetAsync(ApiConfig.Endpoints.NfcEmployee(cardUid));

                if (resp.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    HandleUnauthorized();
                    return;
                }

                if (resp.IsSuccessStatusCode)
                {
                    var json = await resp.Content.ReadAsStringAsync();
                    // Only a null result is checked and the employee fields are not used, since
                    // the punch is keyed by UID; a literal JSON null body gives null here, while
                    // malformed JSON throws into the outer catch.
                    var data = JsonSerializer.Deserialize<NfcEmployeeResponse>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                    if (data != null)
                    {
                        // Reuses this client so the punch carries the same authorization header as
                        // the lookup.
                        await PunchByCardUid(client, cardUid);
                        return;
                    }

                    ShowResult("Could not read employee from response.", isError: true);
                    return;
                }

                if (resp.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    // Stored before the AllowMapping check, so the UID is remembered even in
                    // employee-only mode.
                    _lastCardUidForMap = cardUid;
                    var body = await resp.Content.ReadAsStringAsync();

                    if (!AllowMapping)
                    {
                        // A server body is shown with a login hint appended, e.g. "Card not found"
                        // becomes "Card not found\n\nLog in to map this card."; it appears in
                        // green because isError is false.
                        ShowResult(string.IsNullOrWhiteSpace(body) ? "This card is not mapped to any employee. Please log in to map cards." : body + "\n\nLog in to map this card.", isError: false);
                        ResultPanel.Visibility = Visibility.Visible;
                        MapCardPanel.Visibility = Visibility.Collapsed;
                        BtnPunchAfterMap.Visibility = Visibility.Collapsed;
                        return;
                    }

                    ShowResult(string.IsNullOrWhiteSpace(body) ? "This card is not mapped to any employee. Map it below." : body + "\n\nMap the card below.", isError: false);
                    ResultPanel.Visibility = Visibility.Visible;
                    MapCardPanel.Visibility = Visibility.Visible;
                    return;
                }

                // Any other status, such as 500, shows the body or the status name in a message
                // box.
                await ShowApiError(resp, "Could not look up card.");
            }
            catch (Exception ex)
            {
                // Network failures, lookup JSON errors and exceptions thrown from PunchByCardUid
                // all end here.
                MessageBox.Show("Request failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async Task PunchByCardUid(HttpClient client, string cardUid)
        {
            // Serializes to {"cardUid":"..."} using the anonymous type's lowercase property name.
            var punchPayload = new { cardUid = cardUid };
            var punchContent = new StringContent(JsonSerializer.Serialize(punchPayload), Encoding.UTF8, "application/json");
            var punchResp = await client.PostAsync(ApiConfig.Endpoints.NfcPunchEndpoint, punchContent);

            if (punchResp.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                HandleUnauthorized();
                return;
            }

            if (!punchResp.IsSuccessStatusCode)
            {
                await ShowApiError(punchResp, "Punch failed.");
                return;
            }

            var punchJson = await punchResp.Content.ReadAsStringAsync();
            AttendancePunchResponse? punchResult = null;
            // A success body that fails to parse is swallowed, so a recorded punch still reports
            // success with the generic message below.
            try
            {
                punchResult = JsonSerializer.Deserialize<AttendancePunchResponse>(punchJson, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch { }

            if (punchResult != null)
            {
                // An empty PunchOutTime is read as a punch-in; e.g. PunchInTime "09:00" with no
                // PunchOutTime gives "Punch-in recorded for <name>. Time: 09:00".
                var isPunchInAction = string.IsNullOrWhiteSpace(punchResult.PunchOutTime);
                var action = isPunchInAction ? "Punch-in" : "Punch-out";
                var time = isPunchInAction ? punchResult.PunchInTime : punchResult.PunchOutTime;
                var msg = $"{action} recorded for {punchResult.EmpName}.";
                if (!string.IsNullOrWhiteSpace(time))
                    msg += $" Time: {time}";
                ShowResult(msg);
            }
            else
            {
                ShowResult("Attendance recorded successfully.");
            }
            ResultPanel.Visibility = Visibility.Visible;
        }

        private async void MapCard_Click(object sender, RoutedEventArgs e)
        {
            // Three checks run in order: mapping allowed, a remembered UID, and a numeric employee
            // ID.
            if (!AllowMapping)
            {
                MessageBox.Show("Login is required before mapping cards.", "Mapping not available", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (string.IsNullOrEmpty(_lastCardUidForMap))
            {
                MessageBox.Show("No card UID to map. Tap a card first.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The text is trimmed before parsing, so " 42 " maps to 42 while "abc" or an empty box
            // is rejected.
            if (TxtEmployeeIdForMap is null || !int.TryParse(TxtEmployeeIdForMap.Text?.Trim(), out var empId))
            {
                MessageBox.Show("Please enter a valid Employee ID to map to this card.", "Employee ID required", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            try
            {
                using var client = CreateAuthenticatedClient();
                var mapPayload = new { cardUid = _lastCardUidForMap, empId = empId };
                var mapContent = new StringContent(JsonSerializer.Serialize(mapPayload), Encoding.UTF8, "application/json");
                var mapResp = await client.PostAsync(ApiConfig.Endpoints.NfcMap, mapContent);

                if (mapResp.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    HandleUnauthorized();
                    return;
                }
                if (mapResp.IsSuccessStatusCode)
                {
                    ShowResult("Card mapped successfully. You can punch now.");
                    ResultPanel.Visibility = Visibility.Visible;
                    // Reveals the second step, PunchAfterMap_Click, which punches the just-mapped
                    // UID.
                    BtnPunchAfterMap.Visibility = Visibility.Visible;
                    return;
                }
                // A 400 is treated as a validation problem, such as an unknown employee, and its
                // body is shown as a warning.
                if (mapResp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    var body = await mapResp.Content.ReadAsStringAsync();
                    MessageBox.Show(string.IsNullOrWhiteSpace(body) ? "Invalid request or employee does not exist." : body,
                        "Cannot map card", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                await ShowApiError(mapResp, "Map card failed.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Request failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void PunchAfterMap_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no UID has been remembered from a 404 lookup.
            if (string.IsNullOrEmpty(_lastCardUidForMap)) return;
            try
            {
                using var client = CreateAuthenticatedClient();
                await PunchByCardUid(client, _lastCardUidForMap!);
                // Runs whenever PunchByCardUid returns, including after a 401 or a failed punch it
                // already reported; only an exception skips clearing the UID and hiding the map
                // UI.
                MapCardPanel.Visibility = Visibility.Collapsed;
                BtnPunchAfterMap.Visibility = Visibility.Collapsed;
                _lastCardUidForMap = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Punch failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ShowResult(string message, bool isError = false)
        {
            TxtResult.Text = message;
            // Red for errors and green otherwise; ShowResult also makes the result panel visible
            // itself.
            TxtResult.Foreground = isError
                ? new SolidColorBrush(Colors.DarkRed)
                : new SolidColorBrush(Colors.DarkGreen);
            ResultPanel.Visibility = Visibility.Visible;
        }

        private async Task ShowApiError(HttpResponseMessage response, string title)
        {
            var body = await response.Content.ReadAsStringAsync();
            // Falls back to the status enum name, e.g. "InternalServerError", when the response
            // body is blank.
            MessageBox.Show(string.IsNullOrWhiteSpace(body) ? response.StatusCode.ToString() : body,
                title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
