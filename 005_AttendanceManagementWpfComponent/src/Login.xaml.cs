/*
 * Login form control. It checks the username and password fields and posts them as JSON to the
 * login endpoint. On success it fills the shared AuthSession with the token, expiry, user id, name
 * and role, then raises LoginSuccessful. The password may sit in a masked PasswordBox or a plain
 * TextBox: the checkbox toggle copies the text across and swaps which one is visible, and the
 * login handler reads whichever is visible. Expiry comes from the response's Expiration field or,
 * when that is default, from the exp claim in the token payload. A sign-up link opens the SignUp
 * control in a modal window owned by this control's window.
 */
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Security;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace AttendanceManagement.Wpf.Components
{
    public partial class Login : UserControl
    {
        /// <summary>
        /// Raised only after every AuthSession field has been set, so handlers can read the session
        /// at once.
        /// </summary>
        public event EventHandler LoginSuccessful;
        public event EventHandler SignUpRequested;

        public Login()
        {
            InitializeComponent();
        }

        bool _isPasswordVisible = false;

        private async void Login_Click(object sender, RoutedEventArgs e)
        {
            // Get password from appropriate control
            string password = txtPasswordVisible.Visibility == Visibility.Visible
                ? txtPasswordVisible.Text
                : txtPassword.Password;

            // Validation
            bool hasUsername = !string.IsNullOrWhiteSpace(txtUsername.Text);
            // Whitespace-only input counts as empty for both fields.
            bool hasPassword = !string.IsNullOrWhiteSpace(password);

            // When both fields are empty, one combined message is shown instead of two, and focus
            // goes to the username.
            if (!hasUsername && !hasPassword)
            {
                MessageBox.Show("Username and password cannot be empty.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                txtUsername.Focus();
                return;
            }

            if (!hasUsername)
            {
                MessageBox.Show("Username is required.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                txtUsername.Focus();
                return;
            }

            if (!hasPassword)
            {
                MessageBox.Show("Password is required.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                // Focus goes to whichever password control is visible, so the user can type
                // straight into it.
                if (txtPasswordVisible.Visibility == Visibility.Visible)
                    txtPasswordVisible.Focus();
                else
                    txtPassword.Focus();
                return;
            }

            // Disable login button during request
            Button loginButton = sender as Button;
            // Disabling the button stops a second click from starting a parallel request; the
            // finally block turns it back on on every path.
            if (loginButton != null)
                loginButton.IsEnabled = false;

            try
            {
                // The typed password is sent as-is in the PasswordHash property of the JSON body.
                User loginUser = new User
                {
                    Username = txtUsername.Text,
                    PasswordHash = password
                };

                using HttpClient client = new();

                StringContent content = new StringContent(
                    JsonSerializer.Serialize(loginUser),
                    Encoding.UTF8,
                    "application/json");

                // No Authorization header is set here, because no token exists before login.
                HttpResponseMessage response = await client.PostAsync(ApiConfig.Endpoints.Login, content);

                if (response.IsSuccessStatusCode)
                {
                    string jsonResponse = await response.Content.ReadAsStringAsync();
                    // Case-insensitive matching lets camelCase JSON names fill the PascalCase
                    // LoginResponse properties.
                    LoginResponse loginResult = JsonSerializer.Deserialize<LoginResponse>(jsonResponse,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                    AuthSession.JwtToken = loginResult.AccessToken;
                    // A Local or Utc Kind is kept, and an Unspecified Kind is treated as UTC. For
                    // example, 10:00 with Unspecified Kind becomes 10:00 at offset +00:00.
                    if (loginResult.Expiration != default)
                        AuthSession.ExpiresAt = new DateTimeOffset(DateTime.SpecifyKind(loginResult.Expiration,
                            loginResult.Expiration.Kind != DateTimeKind.Unspecified ? loginResult.Expiration.Kind : DateTimeKind.Utc));
                    else
                        AuthSession.ExpiresAt = ParseExpFromJwt(loginResult.AccessToken);
                    // These session fields are copied as returned, with no check for null.
                    AuthSession.UserId    = loginResult.UserId;
                    AuthSession.Username  = loginResult.Username;
                    AuthSession.Role      = loginResult.Role;

                    LoginSuccessful?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    string errorContent = await response.Content.ReadAsStringAsync();

                    // For 401 the body is read but not shown; the user sees only the generic
                    // credentials message.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        MessageBox.Show("Invalid username or password");
                    }
                    else
                    {
                        // With an empty body, the status enum name is shown instead, for example
                        // "InternalServerError".
                        string errorToShow = string.IsNullOrWhiteSpace(errorContent)
                            ? response.StatusCode.ToString()
                            : errorContent;
                        MessageBox.Show(
                            "Login failed.\n\n" + errorToShow,
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the try block lands here under the same "API not reachable"
                // heading. That includes a network failure, bad JSON, or a null result being
                // dereferenced.
                MessageBox.Show(
                    "API not reachable.\n" + ex.Message);
            }
            finally
            {
                // Re-enable login button
                if (loginButton != null)
                    loginButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// A new SignUp control and a new window are built on each click. Setting the owner lets
        /// CenterOwner place the popup over the login window.
        /// </summary>
        private void SignUpLink_Click(object sender, RoutedEventArgs e)
        {
            var signUp = new Components.SignUp();

            var popup = new Window
            {
                Title = "Sign Up",
                Content = signUp,
                Width = 400,
                Height = 400,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Window.GetWindow(this)
            };

            // Both sign-up outcomes close the popup, which ends the blocking ShowDialog call
            // below.
            signUp.SignUpSuccessful += (_, __) => popup.Close();
            signUp.BackToLogin_Requested += (_, __) => popup.Close();

            popup.ShowDialog();
        }

        /// <summary>
        /// Copying before swapping visibility means the control that becomes visible always holds
        /// the current password, which is the one Login_Click reads.
        /// </summary>
        private void TogglePasswordVisibility_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox?.IsChecked == true)
            {
                // Show password: copy from PasswordBox to TextBox
                txtPasswordVisible.Text = txtPassword.Password;
                txtPassword.Visibility = Visibility.Collapsed;
                txtPasswordVisible.Visibility = Visibility.Visible;
            }
            else
            {
                // Hide password: copy from TextBox to PasswordBox
                txtPassword.Password = txtPasswordVisible.Text;
                txtPassword.Visibility = Visibility.Visible;
                txtPasswordVisible.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>Parse exp claim from JWT payload (Base64URL-decoded) and return DateTimeOffset.</summary>
        private static DateTimeOffset? ParseExpFromJwt(string jwt)
        {
            // Any failure here, whether bad Base64, bad JSON or a null token, falls to the catch
            // and yields null.
            try
            {
                string[] parts = jwt.Split('.');
                // A JWT needs at least header and payload segments; with fewer there is no payload
                // to read.
                if (parts.Length < 2)
                {
                    return null;
                }

                string payload = parts[1];
                // Maps the Base64URL alphabet back to standard Base64 before decoding.
                payload = payload.Replace("-", "+").Replace("_", "/");
                // Pads up to a multiple of four. A 10-char payload gets (4 - 10 % 4) % 4 = 2 '='
                // chars; a 12-char one gets (4 - 0) % 4 = 0.
                static string PadBase64(string input) =>
                    input.PadRight(input.Length + (4 - input.Length % 4) % 4, '=');
                byte[] bytes = Convert.FromBase64String(PadBase64(payload));
                using JsonDocument doc = JsonDocument.Parse(Encoding.UTF8.GetString(bytes));
                // exp must be a JSON integer; a missing claim or a non-integer value falls through
                // to null.
                if (doc.RootElement.TryGetProperty("exp", out JsonElement exp) && exp.TryGetInt64(out long unixSeconds))
                {
                    // exp is read as Unix seconds, so the result carries a zero (UTC) offset.
                    return DateTimeOffset.FromUnixTimeSeconds(unixSeconds);
                }
            }
            catch
            {
                // Ignore parse errors; treat as unknown expiry.
            }
            return null;
        }
    }
}
