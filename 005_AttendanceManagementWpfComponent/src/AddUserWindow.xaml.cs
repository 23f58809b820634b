/*
 * Runs a dialog that creates a user account: on load it fetches the role list into a combo box,
 * and on save it checks the form, posts the new user, and then either closes or stays open to show
 * the security keys the server returned. Every request goes through a fresh client carrying the
 * session's bearer token. An unauthorized reply or an expired session hands control to the
 * session's expiry handling. The _userCreated flag records a finished creation, so that later
 * clicks on Save or Cancel close the window with DialogResult true instead of posting again.
 */
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;

namespace AttendanceManagement.Wpf.Components
{
    public partial class AddUserWindow : Window
    {
        /// <summary>
        /// Property names are written in camel case for requests and read without regard to case
        /// from responses. Dictionary keys are not renamed by PropertyNamingPolicy, which is why
        /// the save body spells its keys in camel case itself.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        /// <summary>
        /// Set once the server has returned security keys; from then on Save acts as "Done" and
        /// Cancel reports success.
        /// </summary>
        private bool _userCreated;
        private List<string> _generatedSecurityKeys = new();

        public AddUserWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each caller disposes the returned client through its using declaration. The
        /// Authorization header is added only when a token exists, so with no token the request
        /// goes out anonymously.
        /// </summary>
        private static HttpClient CreateClient()
        {
            var client = new HttpClient();
            if (!string.IsNullOrEmpty(AuthSession.JwtToken))
            {
                client.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);
            }
            return client;
        }

        /// <summary>
        /// LoadRolesAsync catches its own exceptions, so this async void handler does not let
        /// failures escape onto the dispatcher.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await LoadRolesAsync();
        }

        private async Task LoadRolesAsync()
        {
            // The controls are null-checked because this code can run before the visual tree is
            // fully in place.
            if (TxtRoleLoading != null)
                TxtRoleLoading.Visibility = Visibility.Visible;
            if (CmbRole != null)
                CmbRole.IsEnabled = false;

            try
            {
                if (TxtRoleLoading != null)
                    TxtRoleLoading.Text = "Loading roles…";

                using HttpClient client = CreateClient();
                HttpResponseMessage response = await client.GetAsync(ApiConfig.Endpoints.GetRoles);

                // The expiry check runs even on a successful reply, so a session that lapsed
                // during the request still closes the dialog.
                if (response.StatusCode == HttpStatusCode.Unauthorized || AuthSession.IsExpired())
                {
                    AuthSession.HandleSessionExpired();
                    Close();
                    return;
                }

                string body = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                {
                    MessageBox.Show($"Could not load roles.\n{body}", "Error",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // A JSON null body becomes an empty list. The names are sorted case-insensitively,
                // so "admin", "Staff" and "manager" show as admin, manager, Staff, and the first
                // of these is preselected.
                List<RoleItem> roles = JsonSerializer.Deserialize<List<RoleItem>>(body, JsonOptions) ?? new();
                CmbRole.ItemsSource = roles.OrderBy(r => r.Name, StringComparer.OrdinalIgnoreCase).ToList();
                if (roles.Count > 0)
                    CmbRole.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to load roles: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every exit, including the early returns, so the combo box is never left
                // disabled.
                if (TxtRoleLoading != null)
                    TxtRoleLoading.Visibility = Visibility.Collapsed;
                if (CmbRole != null)
                    CmbRole.IsEnabled = true;
            }
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // A second click after the keys are shown, when the button reads "Done", only closes
            // the dialog and never posts the user again.
            if (_userCreated)
            {
                DialogResult = true;
                Close();
                return;
            }

            string username = TxtUsername.Text?.Trim() ?? "";
            if (string.IsNullOrEmpty(username))
            {
                MessageBox.Show("Username is required.", "Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string passwordVal = GetPasswordValue(TxtPassword, TxtPasswordVisible);
            if (string.IsNullOrEmpty(passwordVal))
            {
                MessageBox.Show("Password is required.", "Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            string confirmPasswordVal = GetPasswordValue(TxtConfirmPassword, TxtConfirmPasswordVisible);
            if (passwordVal != confirmPasswordVal)
            {
                MessageBox.Show("Password and confirm password do not match.", "Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // SelectedValue must be a positive int. A missing selection, a non-int value, or zero
            // all stop the save here.
            if (CmbRole?.SelectedValue is not int roleId || roleId <= 0)
            {
                MessageBox.Show("Please select a role.", "Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Stops a second post while this one is pending; the finally block turns the button
            // back on, including after the keys are shown so "Done" can be clicked.
            BtnSave.IsEnabled = false;
            try
            {
                var body = new Dictionary<string, object>
                {
                    ["username"] = username,
                    ["passwordHash"] = passwordVal,
                    ["roleId"] = roleId
                };

                using HttpClient client = CreateClient();
                var content = new StringContent(
                    JsonSerializer.Serialize(body, JsonOptions), Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(ApiConfig.Endpoints.CreateUser, content);

                if (response.StatusCode == HttpStatusCode.Unauthorized || AuthSession.IsExpired())
                {
                    AuthSession.HandleSessionExpired();
                    return;
                }

                string respText = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    var result = JsonSerializer.Deserialize<CreateUserResponse>(respText, JsonOptions);
                    // With no keys, or a body that deserializes to null, the dialog just confirms
                    // and closes. Only a non-empty key list keeps it open so the keys can be read.
                    if (result?.SecurityKeys != null && result.SecurityKeys.Count > 0)
                    {
                        _generatedSecurityKeys = result.SecurityKeys;
                        _userCreated = true;

                        if (KeysResultBorder != null)
                            KeysResultBorder.Visibility = Visibility.Visible;
                        if (TxtSecurityKeys != null)
                            TxtSecurityKeys.Text = string.Join(Environment.NewLine, _generatedSecurityKeys);

                        BtnSave.Content = "Done";
                        if (BtnCancel != null)
                            BtnCancel.Content = "Close";
                        return;
                    }

                    MessageBox.Show("User created successfully.", "Success",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    DialogResult = true;
                    Close();
                }
                else
                {
                    // An empty error body falls back to the status name, for example "BadRequest".
                    MessageBox.Show(string.IsNullOrWhiteSpace(respText) ? response.StatusCode.ToString() : respText,
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                BtnSave.IsEnabled = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing after a successful creation still reports true, so the caller learns that a
            // user was added.
            DialogResult = _userCreated;
            Close();
        }

        /// <summary>
        /// Reads whichever control is showing. The toggle handlers copy the text across on every
        /// switch, so the hidden control holds the value from the last switch.
        /// </summary>
        private string GetPasswordValue(System.Windows.Controls.PasswordBox pb, System.Windows.Controls.TextBox tb)
            => tb.Visibility == Visibility.Visible ? tb.Text ?? "" : pb.Password ?? "";

        /// <summary>
        /// Checked shows the password as plain text by copying it into the TextBox; unchecked
        /// copies any edits back into the PasswordBox before hiding the TextBox.
        /// </summary>
        private void TogglePasswordVisibility_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not System.Windows.Controls.CheckBox cb) return;
            if (cb.IsChecked == true)
            {
                TxtPasswordVisible.Text = TxtPassword.Password;
                TxtPassword.Visibility = Visibility.Collapsed;
                TxtPasswordVisible.Visibility = Visibility.Visible;
            }
            else
            {
                TxtPassword.Password = TxtPasswordVisible.Text;
                TxtPasswordVisible.Visibility = Visibility.Collapsed;
                TxtPassword.Visibility = Visibility.Visible;
            }
        }

        private void ToggleConfirmPasswordVisibility_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not System.Windows.Controls.CheckBox cb) return;
            if (cb.IsChecked == true)
            {
                TxtConfirmPasswordVisible.Text = TxtConfirmPassword.Password;
                TxtConfirmPassword.Visibility = Visibility.Collapsed;
                TxtConfirmPasswordVisible.Visibility = Visibility.Visible;
            }
            else
            {
                TxtConfirmPassword.Password = TxtConfirmPasswordVisible.Text;
                TxtConfirmPasswordVisible.Visibility = Visibility.Collapsed;
                TxtConfirmPassword.Visibility = Visibility.Visible;
            }
        }
    }
}
