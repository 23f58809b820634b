/*
 * Lists users twenty to a page, with a text search, a card UID search and an option to include
 * deleted users, and opens a dialog for adding a user. LoadPage fetches one page and, only on
 * success, sets _currentPage and _totalPages. The paging buttons and the page label read those two
 * fields. Adding a user reloads the current page.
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
    public partial class UserManagement : UserControl
    {
        private const int PageSize = 20;

        private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// 1-based. It changes only after a page loads, so a failed request keeps the previous page
        /// number.
        /// </summary>
        private int _currentPage = 1;
        private int _totalPages = 1;

        public UserManagement()
        {
            InitializeComponent();
            LoadPage(1);
        }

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
                // The search text and card UID are sent as typed, without trimming. All filters
                // are read again on each call, including when paging.
                var url = ApiConfig.Endpoints.GetUsersPaged(pageNumber, PageSize, SearchBox.Text, ChkShowDeleted.IsChecked == true, CardUidBox.Text);
                var response = await client.GetAsync(url);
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
                var result = JsonSerializer.Deserialize<PagedUserResponse>(json, JsonOptions);
                var total = result?.TotalCount ?? 0;
                _currentPage = pageNumber;
                // The page count is computed here from the total. For example, 45 users at 20 per
                // page gives ceil(2.25) = 3, 40 gives 2, and 0 is raised to 1.
                _totalPages = Math.Max(1, (int)Math.Ceiling(total / (double)PageSize));
                // A null result clears the grid.
                UserGrid.ItemsSource = result?.Users;
                PrevButton.IsEnabled = _currentPage > 1;
                NextButton.IsEnabled = _currentPage < _totalPages;
                PageInfoText.Text = $"Page {_currentPage} of {_totalPages} ({total} users)";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void AddUser_Click(object sender, RoutedEventArgs e)
        {
            // The dialog posts the user itself; true means a user was created.
            var window = new AddUserWindow { Owner = Window.GetWindow(this) };
            // Only a true result reloads, and it reloads the current page so the user keeps their
            // place. Cancelling leaves the grid as it is.
            if (window.ShowDialog() == true)
                LoadPage(_currentPage);
        }

        /// <summary>
        /// Restarts at page 1 because new filters can change the total.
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
            if (_currentPage < _totalPages)
                LoadPage(_currentPage + 1);
        }
    }
}
