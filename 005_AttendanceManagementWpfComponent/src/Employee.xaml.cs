/*
 * A WPF user control that lists employees from a REST API in a grid and lets the user search, map
 * NFC cards, and add, edit or delete employees. An NFC reader service is created when the control
 * loads and stopped when it unloads. Each detected card reloads the grid filtered by that card's
 * UID, and the _nfcProcessing flag, shared between the tap handler and LoadEmployees, drops taps
 * while one is in flight. Every request builds its own HttpClient with the session's bearer token.
 * A 401 or an expired session hands control to AuthSession.HandleSessionExpired and abandons the
 * operation. Successful add, edit, delete and card-mapping calls end by reloading the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Security;
using AttendanceManagement.Wpf.Services;

namespace AttendanceManagement.Wpf.Components
{
    public partial class Employee : UserControl
    {
        /// <summary>
        /// Created on each Loaded and dropped on Unloaded, so it is null while the control is
        /// off-screen; Unloaded uses ?. for that reason.
        /// </summary>
        private NfcReaderService? _nfcService;
        /// <summary>
        /// Set by a card tap and cleared either by the finally block of that card's LoadEmployees
        /// call or by the tap handler's catch. Loads without a card UID never clear it.
        /// </summary>
        private bool _nfcProcessing;

        /// <summary>
        /// Fills the grid with the unfiltered list as soon as the control is built, before Loaded
        /// starts the reader.
        /// </summary>
        public Employee()
        {
            InitializeComponent();
            LoadEmployees();
        }

        /// <summary>
        /// A new reader is created on every Loaded. Handlers are attached before Start so that
        /// events raised right after starting reach them.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _nfcService = new NfcReaderService();
            _nfcService.CardDetected += NfcService_CardDetected;
            _nfcService.StatusChanged += NfcService_StatusChanged;
            _nfcService.Start();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _nfcService?.Stop();
            _nfcService = null;
        }

        /// <summary>
        /// Shows reader status text; the null check covers the text block not existing.
        /// </summary>
        private void NfcService_StatusChanged(object? sender, string message)
        {
            if (TxtCardStatus != null)
                TxtCardStatus.Text = message;
        }

        /// <summary>
        /// Empty UIDs and taps arriving while a previous card request is still running are ignored.
        /// </summary>
        private void NfcService_CardDetected(object? sender, string cardUid)
        {
            if (string.IsNullOrEmpty(cardUid) || _nfcProcessing) return;
            _nfcProcessing = true;
            try
            {
                // Shows the tapped UID until ClearFilter_Click collapses it again.
                if (TxtLastCardUid != null)
                {
                    TxtLastCardUid.Text = $"Card: {cardUid}";
                    TxtLastCardUid.Visibility = Visibility.Visible;
                }
                // LoadEmployees is async void and returns at its first await. It clears the flag
                // when the card's request is done, so a tap during that request is ignored.
                LoadEmployees(cardUid: cardUid);
            }
            catch (Exception ex)
            {
                // Clearing the flag here keeps one failed tap from blocking every later tap.
                _nfcProcessing = false;
                MessageBox.Show($"Request failed: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// One URL builder serves both card lookups and plain loads; text search is applied locally
        /// after the download. The result replaces the grid's ItemsSource, and every error is
        /// reported in a message box rather than thrown.
        /// </summary>
        private async void LoadEmployees(string? cardUid = null, string? search = null)
        {
            try
            {
                using var client = CreateClient();
                var url = ApiConfig.Endpoints.GetEmployeesWithCard(cardUid);
                var response = await client.GetAsync(url);
                // The session check runs even on a success status, so an expired session discards
                // the fetched data.
                if (response.StatusCode == HttpStatusCode.Unauthorized || AuthSession.IsExpired())
                {
                    AuthSession.HandleSessionExpired();
                    return;
                }
                var json = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    MessageBox.Show($"API Error: {response.StatusCode}\n\n{json}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // A JSON null body becomes an empty list, so the grid is cleared rather than left
                // unchanged.
                var list = JsonSerializer.Deserialize<List<Models.Employee>>(json, JsonOptions) ?? new List<Models.Employee>();
                // Search applies only when no card UID was given. Example: term "12" keeps EmpId
                // 112, any name containing "12", and any phone number containing "12".
                if (string.IsNullOrWhiteSpace(cardUid) && !string.IsNullOrWhiteSpace(search))
                {
                    var term = search.Trim().ToLowerInvariant();
                    list = list.Where(e =>
                        e.EmpId.ToString().Contains(term, StringComparison.OrdinalIgnoreCase) ||
                        (!string.IsNullOrEmpty(e.EmpName) && e.EmpName.Contains(term, StringComparison.OrdinalIgnoreCase)) ||
                        (!string.IsNullOrEmpty(e.PhoneNumber) && e.PhoneNumber.Contains(term, StringComparison.OrdinalIgnoreCase))
                    ).ToList();
                }
                EmployeeGrid.ItemsSource = list;
                // Only card lookups report an empty result; an empty search just shows an empty
                // grid.
                if (!string.IsNullOrWhiteSpace(cardUid) && list.Count == 0)
                    MessageBox.Show("This card is not mapped to any employee.", "Card not mapped", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Only card-driven loads clear the flag, so a search or refresh finishing first
                // cannot reopen tap handling while a card request is pending.
                if (cardUid != null) _nfcProcessing = false;
            }
        }

        /// <summary>
        /// Returns a fresh client that the caller disposes with using. The Authorization header is
        /// added only when a token is present; otherwise the request goes without it.
        /// </summary>
        private static HttpClient CreateClient()
        {
            var client = new HttpClient();
            if (!string.IsNullOrEmpty(AuthSession.JwtToken))
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);
            return client;
        }

        /// <summary>
        /// Resets the search box and the last-card label, then reloads the full list.
        /// </summary>
        private void ClearFilter_Click(object sender, RoutedEventArgs e)
        {
            if (SearchBox != null) SearchBox.Text = "";
            if (TxtLastCardUid != null) TxtLastCardUid.Visibility = Visibility.Collapsed;
            UpdateSearchPlaceholder();
            LoadEmployees();
        }

        /// <summary>
        /// The clicked button's DataContext is the row's employee; a click without one does
        /// nothing.
        /// </summary>
        private void MapCard_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var emp = btn?.DataContext as Models.Employee;
            if (emp == null) return;

            var window = new MapEmployeeCardWindow(emp.EmpId, emp.EmpName)
            {
                Owner = Window.GetWindow(this)
            };
            window.ShowDialog();
            // The grid is reloaded only when the dialog reports a mapped card; cancelling leaves
            // it as it is.
            if (window.CardMappedSuccessfully)
                LoadEmployees();
        }

        /// <summary>
        /// A blank or whitespace-only box reloads the full list instead of filtering.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateSearchPlaceholder();
            var term = SearchBox?.Text?.Trim();
            if (string.IsNullOrWhiteSpace(term))
            {
                LoadEmployees();
                return;
            }
            // Lowercasing does not change the matches, because LoadEmployees compares ignoring
            // case.
            term = term.ToLowerInvariant();
            LoadEmployees(search: term);
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateSearchPlaceholder();
        }

        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same path as the search button.
            if (e.Key == Key.Enter)
                SearchButton_Click(sender, e);
        }

        private void SearchBox_GotFocus(object sender, RoutedEventArgs e)
        {
            UpdateSearchPlaceholder();
        }

        private void SearchBox_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateSearchPlaceholder();
        }

        /// <summary>
        /// The placeholder is visible only while the box is empty or whitespace.
        /// </summary>
        private void UpdateSearchPlaceholder()
        {
            if (SearchPlaceholder == null) return;
            SearchPlaceholder.Visibility = string.IsNullOrWhiteSpace(SearchBox?.Text)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// ShowDialog returns bool?, so closing or cancelling the dialog (false or null) skips the
        /// request.
        /// </summary>
        private async void AddEmployee_Click(object sender, RoutedEventArgs e)
        {
            var window = new AddEmployeeWindow();
            window.Owner = Window.GetWindow(this);
            if (window.ShowDialog() == true)
            {
                var newEmployee = window.NewEmployee;

                try
                {
                    using var client = new System.Net.Http.HttpClient();
                    if (!string.IsNullOrEmpty(AuthSession.JwtToken))
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);

                    // Serialized with the default serializer options, not JsonOptions, so property
                    // names keep their C# casing.
                    var jsonContent = new System.Net.Http.StringContent(
                        System.Text.Json.JsonSerializer.Serialize(newEmployee),
                        System.Text.Encoding.UTF8,
                        "application/json");

                    var response = await client.PostAsync(AttendanceManagement.Wpf.Config.ApiConfig.Endpoints.GetEmployees, jsonContent);

                    // Same session rule as LoadEmployees: a 401 or expired session ends the
                    // operation with no message.
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized || AttendanceManagement.Wpf.Security.AuthSession.IsExpired())
                    {
                        AttendanceManagement.Wpf.Security.AuthSession.HandleSessionExpired();
                        return;
                    }
                    if (response.IsSuccessStatusCode)
                    {
                        MessageBox.Show("Employee added successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);

                        LoadEmployees(); // refresh grid
                    }
                    else
                    {
                        // The response body is read only on failure and shown with the status
                        // code.
                        var error = await response.Content.ReadAsStringAsync();
                        MessageBox.Show(
                            $"Failed to add employee.\nStatus: {response.StatusCode}\n{error}",
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Deletes the employee bound to the clicked row after a Yes/No confirmation.
        /// </summary>
        private async void DeleteEmployee_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var employee = button?.DataContext as AttendanceManagement.Wpf.Models.Employee;

            if (employee == null)
                return;

            var result = MessageBox.Show(
                $"Are you sure you want to delete {employee.EmpName}?",
                "Confirm Delete",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            // Any answer other than Yes cancels before a request is sent.
            if (result != MessageBoxResult.Yes)
                return;

            try
            {
                using var client = new System.Net.Http.HttpClient();
                if (!string.IsNullOrEmpty(AuthSession.JwtToken))
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);

                // The id goes in the path, e.g. EmpId 42 becomes the employees endpoint followed
                // by "/42".
                var response = await client.DeleteAsync(
                    $"{AttendanceManagement.Wpf.Config.ApiConfig.Endpoints.GetEmployees}/{employee.EmpId}");

                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized || AttendanceManagement.Wpf.Security.AuthSession.IsExpired())
                {
                    AttendanceManagement.Wpf.Security.AuthSession.HandleSessionExpired();
                    return;
                }
                if (response.IsSuccessStatusCode)
                {
                    MessageBox.Show(
                        "Employee deleted successfully!",
                        "Success",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);

                    LoadEmployees(); // Reload employees
                }
                else
                {
                    var error = await response.Content.ReadAsStringAsync();
                    MessageBox.Show(
                        $"Delete failed\nStatus: {response.StatusCode}\n{error}",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Used only when reading the list. Case-insensitive matching lets both "empName" and
        /// "EmpName" in the response fill EmpName.
        /// </summary>
        private static readonly System.Text.Json.JsonSerializerOptions JsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase
        };


        /// <summary>
        /// Sends the edited employee with PUT to the collection endpoint, with no id in the path,
        /// so the body alone identifies the record.
        /// </summary>
        private async void EditEmployee_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var employee = button?.DataContext as AttendanceManagement.Wpf.Models.Employee;

            if (employee == null)
                return;

            // Open AddEmployeeWindow in edit mode
            var window = new AddEmployeeWindow(employee)
            {
                Owner = Window.GetWindow(this)
            };

            if (window.ShowDialog() == true)
            {
                // NewEmployee is read only after the dialog returns true and holds the edited
                // values.
                var updatedEmployee = window.NewEmployee;

                try
                {
                    using var client = new HttpClient();
                    if (!string.IsNullOrEmpty(AuthSession.JwtToken))
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);

                    // As in AddEmployee_Click, default serializer options are used here, so
                    // property names keep their C# casing.
                    var json = System.Text.Json.JsonSerializer.Serialize(updatedEmployee);
                    var content = new System.Net.Http.StringContent(json, Encoding.UTF8, "application/json");

                    var response = await client.PutAsync(
                        ApiConfig.Endpoints.GetEmployees,
                        content);

                    if (response.StatusCode == HttpStatusCode.Unauthorized || AuthSession.IsExpired())
                    {
                        AuthSession.HandleSessionExpired();
                        return;
                    }
                    if (response.IsSuccessStatusCode)
                    {
                        MessageBox.Show("Employee updated successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);

                        // Refresh employee list
                        LoadEmployees();
                    }
                    else
                    {
                        var error = await response.Content.ReadAsStringAsync();
                        MessageBox.Show(
                            $"Failed to update employee.\nStatus: {response.StatusCode}\n{error}",
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
