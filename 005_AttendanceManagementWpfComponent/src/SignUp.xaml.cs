/*
 * Collects a username and password, rejects blank input locally, and posts the credentials as a
 * User to the signup endpoint. If the response lists security keys, they are shown in a list and
 * the Sign Up button is disabled; no success event is raised in that case, so the host keeps this
 * screen open. With no keys, SignUpSuccessful lets the host move on to login. A non-success
 * response shows the server's body or a generic message, and any exception is reported as the API
 * being unreachable.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;

namespace AttendanceManagement.Wpf.Components
{
    /// <summary>Sign-up form only. Raises SignUpSuccessful or BackToLogin_Requested; shows security keys once then disables Sign Up.</summary>
    public partial class SignUp : UserControl
    {
        /// <summary>
        /// These options are used only to read the response; the request body is serialized with
        /// default options, so its property names go out as declared on User.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        private bool _securityKeysShown;

        /// <summary>
        /// Raised only when signup succeeds and no security keys come back.
        /// </summary>
        public event EventHandler? SignUpSuccessful;
        public event EventHandler? BackToLogin_Requested;

        public SignUp()
        {
            InitializeComponent();
        }

        private async void SignUp_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input counts as empty for both fields.
            var usernameEmpty = string.IsNullOrWhiteSpace(txtUsername.Text);
            var passwordEmpty = string.IsNullOrWhiteSpace(txtPassword.Password);

            // Validation: both empty — single message, no API call
            if (usernameEmpty && passwordEmpty)
            {
                MessageBox.Show("Username and password cannot be empty.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                txtUsername.Focus();
                return;
            }
            // Each failure shows one message and focuses the first missing field; the password box
            // gets focus only when the username is present.
            if (usernameEmpty)
            {
                MessageBox.Show("Username is required.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                txtUsername.Focus();
                return;
            }
            if (passwordEmpty)
            {
                MessageBox.Show("Password is required.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                txtPassword.Focus();
                return;
            }

            // The username is trimmed, but the password text is sent exactly as typed.
            var user = new User
            {
                Username = txtUsername.Text.Trim(),
                PasswordHash = txtPassword.Password
            };

            // The client and content are created outside the try, so only failures during the
            // request and response handling reach the catch below.
            using var client = new HttpClient();

            var json = JsonSerializer.Serialize(user);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            try
            {
                var response = await client.PostAsync(ApiConfig.Endpoints.Signup, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseBody = await response.Content.ReadAsStringAsync();
                    var createResponse = JsonSerializer.Deserialize<CreateUserResponse>(responseBody, JsonOptions);
                    // A missing or empty key list falls through to the plain success path.
                    if (createResponse?.SecurityKeys != null && createResponse.SecurityKeys.Count > 0)
                    {
                        // Each named element is null-checked before use.
                        if (LstSecurityKeys != null)
                            LstSecurityKeys.ItemsSource = createResponse.SecurityKeys;
                        if (KeysResultBorder != null)
                            KeysResultBorder.Visibility = Visibility.Visible;
                        _securityKeysShown = true;
                        // The button stays disabled for the lifetime of this control, because
                        // nothing in this class enables it again.
                        if (BtnSignUp != null)
                            BtnSignUp.IsEnabled = false;
                        // Do not raise SignUpSuccessful — security keys must stay on screen until user navigates away
                        MessageBox.Show("Account created. Please save the security keys shown on this screen (shown once).");
                        return;
                    }
                    MessageBox.Show("Sign up successful! Please login.");
                    SignUpSuccessful?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    var errorMessage = await response.Content.ReadAsStringAsync();
                    // Shows the server's error text directly, or a generic message if the body is
                    // blank.
                    MessageBox.Show(string.IsNullOrWhiteSpace(errorMessage) ? "Sign up failed." : errorMessage);
                }
            }
            catch (Exception ex)
            {
                // JSON parse failures on a successful response also land here and are reported the
                // same way.
                MessageBox.Show("API not reachable.\n" + ex.Message);
            }
        }

        private void BackToLogin_Click(object sender, RoutedEventArgs e)
        {
            // Navigation back is left to whoever subscribes; this control changes no state of its
            // own.
            BackToLogin_Requested?.Invoke(this, EventArgs.Empty);
        }
    }
}
