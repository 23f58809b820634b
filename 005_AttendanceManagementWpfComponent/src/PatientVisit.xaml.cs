/*
 * Shows patient visits twenty to a page, optionally filtered by patient ID and a date range, with
 * previous and next buttons. LoadPage reads the filters and requests one page. Only on success
 * does it update _currentPage and _totalPages, which then drive the paging buttons and the page
 * label. Searching restarts at page 1.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Security;

namespace AttendanceManagement.Wpf.Components
{
    public partial class PatientVisit : UserControl
    {
        private const int PageSize = 20;

        private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// 1-based. It changes only after a page loads, so a failed request leaves navigation on
        /// the last good page.
        /// </summary>
        private int _currentPage = 1;
        private int _totalPages = 1;

        public PatientVisit()
        {
            InitializeComponent();
            // The first page loads on construction with the filter boxes still blank.
            LoadPage(1);
        }

        private static HttpClient CreateClient()
        {
            var client = new HttpClient();
            if (!string.IsNullOrEmpty(AuthSession.JwtToken))
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);
            return client;
        }

        /// <summary>
        /// A blank patient ID or date leaves that filter out; the date range is inclusive.
        /// </summary>
        private async void LoadPage(int pageNumber)
        {
            // Filters are read from the boxes on every call. Paging after editing them, without
            // searching, applies the new filters.
            int? patientId = null;
            var idText = PatientIdBox.Text?.Trim();
            if (!string.IsNullOrEmpty(idText))
            {
                // Text such as "12a" stops the load and nothing is requested.
                if (!int.TryParse(idText, out var id))
                {
                    MessageBox.Show("Please enter a valid Patient ID.", "Patient ID", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                patientId = id;
            }

            try
            {
                using var client = CreateClient();
                // Each date picker passes its selection or null, and null sets no bound on that
                // side.
                var url = ApiConfig.Endpoints.GetPatientVisitsPaged(pageNumber, PageSize, patientId, FromDatePicker.SelectedDate, ToDatePicker.SelectedDate);
                var response = await client.GetAsync(url);
                if (response.StatusCode == HttpStatusCode.Unauthorized || AuthSession.IsExpired())
                {
                    AuthSession.HandleSessionExpired();
                    return;
                }
                var json = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    // Both the status and the raw body are shown.
                    MessageBox.Show($"API Error: {response.StatusCode}\n\n{json}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var result = JsonSerializer.Deserialize<PagedPatientVisitResponse>(json, JsonOptions);
                _currentPage = pageNumber;
                // The server's page count, raised to at least 1. An empty result reads "Page 1 of
                // 1" and disables both buttons.
                _totalPages = Math.Max(1, result?.TotalPages ?? 1);
                // A null result clears the grid.
                VisitGrid.ItemsSource = result?.PatientVisit;
                PrevButton.IsEnabled = _currentPage > 1;
                NextButton.IsEnabled = _currentPage < _totalPages;
                PageInfoText.Text = $"Page {_currentPage} of {_totalPages} ({result?.TotalCount ?? 0} visits)";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Restarts at page 1 because new filters can change the page count.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e) => LoadPage(1);

        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            // Checks the same bound that already sets the button's enabled state.
            if (_currentPage > 1)
                LoadPage(_currentPage - 1);
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // Checks the same bound that already sets the button's enabled state.
            if (_currentPage < _totalPages)
                LoadPage(_currentPage + 1);
        }
    }
}
