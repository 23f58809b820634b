/*
 * Changes the signed-in user's password by sending a security key with the new password twice, and
 * writes the outcome into a result text block rather than a dialog. Inputs are checked on the
 * client first; then the request carries the session token. A 400 reply goes through
 * MapBadRequestMessage, which uses ExtractMessage to pull a message out of a JSON body and matches
 * it against known phrases. Each password has a PasswordBox and a plain TextBox; the toggle, get
 * and set helpers keep the two in step.
 */
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Security;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json; 
using System.Windows;
using System.Windows.Controls;

namespace AttendanceManagement.Wpf.Components
{
    public partial class ChangePassword : UserControl
    {
        /// <summary>
        /// Camel-cases outgoing property names, so SecurityKey is sent as "securityKey", and reads
        /// responses without regard to case.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        public ChangePassword()
        {
            InitializeComponent();
        }



        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // Clears the previous outcome first, so a validation failure never appears next to an
            // old success message.
            TxtResult.Text = "";
            string securityKey = TxtSecurityKey.Text?.Trim() ?? "";
            string newPassword = GetNewPassword();
            string confirmPassword = GetConfirmPassword();

            // The checks run in a fixed order: key, then both passwords present, then equal.
            // Whitespace-only values count as missing.
            if (string.IsNullOrWhiteSpace(securityKey))
            {
                TxtResult.Text = "Security key is required.";
                return;
            }

            if (string.IsNullOrWhiteSpace(newPassword) || string.IsNullOrWhiteSpace(confirmPassword))
            {
                TxtResult.Text = "New password is required.";
                return;
            }

            // Ordinal comparison is exact, so "Abc" and "abc" do not match.
            if (!string.Equals(newPassword, confirmPassword, StringComparison.Ordinal))
            {
                TxtResult.Text = "New password and confirm password must be the same.";
                return;
            }

            BtnChangePassword.IsEnabled = false;

            try
            {
                // The check sits inside the try, so its early return still passes through the
                // finally block that re-enables the button.
                if (string.IsNullOrWhiteSpace(AuthSession.JwtToken))
                {
                    TxtResult.Text = "No login token found. Please login again.";
                    return;
                }

                // Properties are camel-cased by the options, for example "newPassword"; the
                // plain password is sent in these fields.
                var body = new
                {
                    SecurityKey = securityKey,
                    NewPassword = newPassword,
                    ConfirmPassword = confirmPassword
                };

                using var client = new HttpClient();
                using var req = new HttpRequestMessage(HttpMethod.Post, ApiConfig.Endpoints.ChangePassword);
                // The token is set on this request rather than on the client, and is sent only
                // because the check above found one.
                req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);

                req.Content = new StringContent(
                    JsonSerializer.Serialize(body, JsonOptions),
                    Encoding.UTF8,
                    "application/json");

                var response = await client.SendAsync(req);
                // The body is read before any status check so that every branch below can show it.
                var respText = await response.Content.ReadAsStringAsync();

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    TxtResult.Text = "Unauthorized for this request. Please login again. " + (string.IsNullOrWhiteSpace(respText) ? "" : "Details: " + respText);
                    return;
                }

                if (response.IsSuccessStatusCode)
                {
                    // A missing or null RemainingKeysCount falls back to the shorter message. A
                    // body that is not valid JSON throws and is reported by the catch block.
                    int? remainingKeys = JsonSerializer.Deserialize<ChangePasswordResponse>(respText, JsonOptions)?.RemainingKeysCount;

                    TxtResult.Text = remainingKeys.HasValue
                        ? $"Password changed successfully. Remaining keys: {remainingKeys.Value}."
                        : "Password changed successfully.";
                    // The inputs are cleared only on success; on failure the typed values stay so
                    // the user can correct them.
                    TxtSecurityKey.Text = "";
                    SetNewPassword("");
                    SetConfirmPassword("");
                    return;
                }

                // 400 from API is expected to include user-friendly message or JSON body.
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    // The server's wording is turned into one of the form's own messages when a
                    // known phrase matches.
                    TxtResult.Text = MapBadRequestMessage(respText);
                    return;
                }

                // Any other status shows the raw body or, when it is empty, the code, for example
                // "Request failed (500).".
                TxtResult.Text = string.IsNullOrWhiteSpace(respText) ? $"Request failed ({(int)response.StatusCode})." : respText;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                BtnChangePassword.IsEnabled = true;
            }
        }

        /// <summary>
        /// Clears both controls of each password pair, so the field stays empty whichever view is
        /// showing.
        /// </summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            TxtResult.Text = "";
            TxtSecurityKey.Text = "";
            SetNewPassword("");
            SetConfirmPassword("");
        }

        /// <summary>
        /// Copies the value into the control about to be shown before the visibility changes, so
        /// the toggle never loses what was typed.
        /// </summary>
        private void ToggleNewPasswordVisibility_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not CheckBox cb) return;
            if (cb.IsChecked == true)
            {
                TxtNewPasswordVisible.Text = PwdNewPassword.Password;
                PwdNewPassword.Visibility = Visibility.Collapsed;
                TxtNewPasswordVisible.Visibility = Visibility.Visible;
            }
            else
            {
                PwdNewPassword.Password = TxtNewPasswordVisible.Text;
                TxtNewPasswordVisible.Visibility = Visibility.Collapsed;
                PwdNewPassword.Visibility = Visibility.Visible;
            }
        }

        private void ToggleConfirmPasswordVisibility_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not CheckBox cb) return;
            if (cb.IsChecked == true)
            {
                TxtConfirmPasswordVisible.Text = PwdConfirmPassword.Password;
                PwdConfirmPassword.Visibility = Visibility.Collapsed;
                TxtConfirmPasswordVisible.Visibility = Visibility.Visible;
            }
            else
            {
                PwdConfirmPassword.Password = TxtConfirmPasswordVisible.Text;
                TxtConfirmPasswordVisible.Visibility = Visibility.Collapsed;
                PwdConfirmPassword.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Reads the visible control, which holds the latest edits; the hidden one may hold an
        /// older value.
        /// </summary>
        private string GetNewPassword()
            => TxtNewPasswordVisible.Visibility == Visibility.Visible ? TxtNewPasswordVisible.Text ?? "" : PwdNewPassword.Password ?? "";

        private string GetConfirmPassword()
            => TxtConfirmPasswordVisible.Visibility == Visibility.Visible ? TxtConfirmPasswordVisible.Text ?? "" : PwdConfirmPassword.Password ?? "";

        /// <summary>
        /// Writes both controls so the value is right whichever one is visible.
        /// </summary>
        private void SetNewPassword(string value)
        {
            PwdNewPassword.Password = value ?? "";
            TxtNewPasswordVisible.Text = value ?? "";
        }

        private void SetConfirmPassword(string value)
        {
            PwdConfirmPassword.Password = value ?? "";
            TxtConfirmPasswordVisible.Text = value ?? "";
        }
        /// <summary>
        /// Lowercases the message and checks the rules in order; the first match wins. For example,
        /// "Security key is invalid" lacks "required", so it fails the second rule and maps to the
        /// invalid-or-expired text. Any message containing "invalid" or "expired" maps there,
        /// whatever its subject.
        /// </summary>
        private static string MapBadRequestMessage(string respText)
        {
            string msg = ExtractMessage(respText);
            // An empty extracted message, as from {"message":""}, falls back to the whole body.
            if (string.IsNullOrWhiteSpace(msg)) msg = respText ?? "";

            string lower = msg.ToLowerInvariant();

            if (lower.Contains("must be the same") || (lower.Contains("confirm") && lower.Contains("same")))
                return "New password and confirm password must be the same.";

            if (lower.Contains("security key") && lower.Contains("required"))
                return "Security key is required.";

            if (lower.Contains("invalid") || lower.Contains("expired"))
                return "Invalid or expired security key.";

            // Unmatched messages are shown as they came; only an empty body yields the generic
            // text.
            if (!string.IsNullOrWhiteSpace(msg)) return msg;

            return "Request failed.";
        }

        /// <summary>
        /// Returns the "message" string when present, otherwise the "error" string. Array roots,
        /// non-string values, missing properties and invalid JSON all return the raw text. For
        /// example, {"error":"x"} gives "x" and [1,2] gives the body unchanged.
        /// </summary>
        private static string ExtractMessage(string respText)
        {
            if (string.IsNullOrWhiteSpace(respText)) return "";

            try
            {
                // Common shape: {"message":"..."}
                using var doc = JsonDocument.Parse(respText);
                if (doc.RootElement.ValueKind == JsonValueKind.Object)
                {
                    if (doc.RootElement.TryGetProperty("message", out var msgProp) && msgProp.ValueKind == JsonValueKind.String)
                        return msgProp.GetString() ?? "";

                    if (doc.RootElement.TryGetProperty("error", out var errProp) &&
                        errProp.ValueKind == JsonValueKind.String)
                        return errProp.GetString() ?? "";
                }
            }
            catch
            {
                // ignore JSON parse errors; fall back to raw body
            }

            return respText;
        }
    }
}
