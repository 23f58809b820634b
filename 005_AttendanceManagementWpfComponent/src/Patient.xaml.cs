/*
 * Patient list screen. It pages patients from the server, 20 per page, and filters them by the
 * search box. It adds and edits patients through AddPatientWindow and can open card mapping
 * straight after an add. The requests share the bearer token from AuthSession. A 401 or an expired
 * session hands control to AuthSession.HandleSessionExpired instead of showing an error.
 * _currentPage and _totalPages are changed only after a successful load. They drive the Prev and
 * Next buttons and the reload that follows each save.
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
using System.Windows.Input;
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Security;

namespace AttendanceManagement.Wpf.Components
{
    public partial class Patient : UserControl
    {
        /// <summary>
        /// Used both as the page size in the request and as the divisor for the page count.
        /// </summary>
        private const int PageSize = 20;

        /// <summary>
        /// Reads properties regardless of case and writes them in camelCase, such as "patientId".
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        private int _currentPage = 1;
        private int _totalPages = 1;

        public Patient()
        {
            InitializeComponent();
            // Starts the first load without waiting. LoadPage reports its own errors.
            LoadPage(1);
        }

        /// <summary>
        /// A new client per request, disposed by the caller's using. The header is sent only when a
        /// token exists.
        /// </summary>
        private static HttpClient CreateClient()
        {
            var client = new HttpClient();
            if (!string.IsNullOrEmpty(AuthSession.JwtToken))
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);
            return client;
        }

        private async void LoadPage(int pageNumber)
        {
            try
            {
                using var client = CreateClient();
                var response = await client.GetAsync(ApiConfig.Endpoints.GetPatientsPaged(pageNumber, PageSize, SearchBox.Text));
                // This is checked before the body is read, so an expired session never shows an
                // API error.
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
                var result = JsonSerializer.Deserialize<PagedPatientResponse>(json, JsonOptions);
                var total = result?.TotalCount ?? 0;
                _currentPage = pageNumber;
                // For example, 45 patients give Ceiling(2.25) = 3 pages. Zero patients give at
                // least 1, so the text reads "Page 1 of 1".
                _totalPages = Math.Max(1, (int)Math.Ceiling(total / (double)PageSize));
                // A null result clears the grid.
                PatientGrid.ItemsSource = result?.PatientMasterData;
                PrevButton.IsEnabled = _currentPage > 1;
                NextButton.IsEnabled = _currentPage < _totalPages;
                PageInfoText.Text = $"Page {_currentPage} of {_totalPages} ({total} patients)";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// POST for a new patient, PUT (patientId in the body) for an edit. Returns the response
        /// body, or null once the failure has been shown or the session handed off.
        /// </summary>
        private async Task<string?> SavePatientAsync(Models.Patient patient, bool isNew)
        {
            try
            {
                using var client = CreateClient();
                var content = new StringContent(JsonSerializer.Serialize(patient, JsonOptions), Encoding.UTF8, "application/json");
                // Both methods use the same endpoint. For an update the server identifies the
                // patient by the patientId in the body.
                var response = isNew
                    ? await client.PostAsync(ApiConfig.Endpoints.GetPatients, content)
                    : await client.PutAsync(ApiConfig.Endpoints.GetPatients, content);
                if (response.StatusCode == HttpStatusCode.Unauthorized || AuthSession.IsExpired())
                {
                    AuthSession.HandleSessionExpired();
                    return null;
                }
                var text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    MessageBox.Show($"Failed to save patient.\nStatus: {response.StatusCode}\n{text}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                return text;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        private async void AddPatient_Click(object sender, RoutedEventArgs e)
        {
            var window = new AddPatientWindow { Owner = Window.GetWindow(this) };
            // A cancelled dialog saves nothing and does not reload the list.
            if (window.ShowDialog() != true || window.PatientModel == null) return;

            var text = await SavePatientAsync(window.PatientModel, isNew: true);
            if (text == null) return;

            if (window.OpenMapCardAfterSave)
            {
                // The card is mapped to the id the server gave the new patient.
                var saved = JsonSerializer.Deserialize<Models.Patient>(text, JsonOptions);
                // Without a positive id in the response, the map window is skipped and no message
                // is shown, but the list is still reloaded.
                if (saved != null && saved.PatientId > 0)
                {
                    var map = new MapPatientCardWindow(saved.PatientId, saved.Name)
                    {
                        Owner = Window.GetWindow(this)
                    };
                    map.ShowDialog();
                    if (!map.CardMappedSuccessfully)
                        MessageBox.Show("Patient added, but no card was mapped. Use Edit to map one later.", "Patient added", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                MessageBox.Show("Patient added successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            LoadPage(_currentPage);
        }

        private async void EditPatient_Click(object sender, RoutedEventArgs e)
        {
            if (PatientGrid.SelectedItem is not Models.Patient patient)
            {
                MessageBox.Show("Select a patient first.", "Edit Patient", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var window = new AddPatientWindow(patient) { Owner = Window.GetWindow(this) };
            // The && chain calls SavePatientAsync only after the dialog returns OK with a model.
            var saved = window.ShowDialog() == true && window.PatientModel != null
                        && await SavePatientAsync(window.PatientModel, isNew: false) != null;
            if (saved)
                MessageBox.Show("Patient updated successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            // The card window saves a mapping itself, so the list is reloaded even when the edit
            // was cancelled.
            if (saved || window.CardMappedDuringSession)
                LoadPage(_currentPage);
        }

        /// <summary>
        /// Searching returns to page 1, because the current page may not exist among the new
        /// matches.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e) => LoadPage(1);

        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                LoadPage(1);
        }

        /// <summary>
        /// This guard matches the button's enabled state set by LoadPage.
        /// </summary>
        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            if (_currentPage > 1)
                LoadPage(_currentPage - 1);
        }

        /// <summary>
        /// This guard stops a move past the last page if the button is clicked before a reload
        /// finishes.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (_currentPage < _totalPages)
                LoadPage(_currentPage + 1);
        }
    }
}
