/*
 * A WPF user control that lists patients from a paged HTTP API, searched either by text typed into
 * a search box or by the UID of an NFC card reported by NfcReaderService. Both routes end in
 * LoadPage, which fetches one page, recomputes the page count from the total, and updates the
 * grid, the empty-state message and the pagination controls. The page fields it stores are what
 * the Prev and Next handlers check. The reader service lives from Loaded to Unloaded, and card
 * events are gated by _nfcProcessing so only one card lookup runs at a time.
 */
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Services;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AttendanceManagement.Wpf.Components
{
    public partial class FindPatientView : UserControl
    {
        /// <summary>
        /// Sent to the API as the page size and also used locally to derive the page count and the
        /// shown range, so both sides rely on the same value.
        /// </summary>
        private const int PageSize = 20;

        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            WriteIndented = false
        };

        /// <summary>
        /// Set by the last LoadPage or reset to 1/1/0 by the empty states; Prev and Next use these
        /// to decide whether to request another page.
        /// </summary>
        private int _currentPage = 1;
        private int _totalPages = 1;
        private int _totalCount;

        private NfcReaderService? _nfcService;
        /// <summary>
        /// Set when a card event starts a lookup and cleared in LoadPage's finally block for that
        /// card, so card events arriving in between are dropped.
        /// </summary>
        private bool _nfcProcessing;

        public FindPatientView()
        {
            // Must run after InitializeComponent, because the empty state writes to PatientGrid
            // and the pagination controls created there.
            InitializeComponent();
            ShowInitialEmptyState();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A new reader is created on each Loaded; Unloaded stops it and drops the reference,
            // so each load/unload cycle has its own instance.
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

        private void NfcService_StatusChanged(object? sender, string message)
        {
            if (TxtCardStatus != null)
                TxtCardStatus.Text = message;
        }

        private void NfcService_CardDetected(object? sender, string cardUid)
        {
            // Empty UIDs and cards tapped while a lookup is still running are ignored.
            if (string.IsNullOrEmpty(cardUid) || _nfcProcessing)
                return;

            _nfcProcessing = true;

            try
            {
                if (TxtLastCardUid != null)
                {
                    TxtLastCardUid.Text = "Card: " + cardUid;
                    TxtLastCardUid.Visibility = Visibility.Visible;
                }
                // The load is queued on the dispatcher, so this handler returns before the fetch
                // runs; the busy flag stays set until LoadPage finishes.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    LoadPage(1, cardUid);
                }));
            }
            catch (Exception ex)
            {
                // LoadPage clears the flag when the card's fetch is done, so a card event that
                // arrives during that fetch is ignored.
                _nfcProcessing = false;
                MessageBox.Show("Request failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private static HttpClient CreateAnonymousClient()
        {
            return new HttpClient();
        }

        private async void LoadPage(int pageNumber, string? cardUid = null)
        {
            try
            {
                string? searchedByText = null;
                // A card lookup ignores the search box, leaving the text filter null. A typed
                // search is trimmed and lowercased before it is sent.
                if (string.IsNullOrWhiteSpace(cardUid))
                {
                    searchedByText = SearchBox?.Text?.Trim();
                    if (!string.IsNullOrEmpty(searchedByText))
                        searchedByText = searchedByText.ToLowerInvariant();
                }

                using (var client = CreateAnonymousClient())
                {
                    var url = ApiConfig.Endpoints.GetPatientsPaged(pageNumber, PageSize, searchedByText, cardUid, false);
                    var response = await client.GetAsync(url);

                    // A 401 is shown as an empty result with no error dialog; for a card lookup
                    // the finally block still clears the busy flag.
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        ShowEmptyResults();
                        return;
                    }

                    // The body is read before the status check so that the server's error text can
                    // be shown in the dialog.
                    var json = await response.Content.ReadAsStringAsync();

                    if (!response.IsSuccessStatusCode)
                    {
                        MessageBox.Show($"API Error: {response.StatusCode}\n\n{json}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    var result = JsonSerializer.Deserialize<PagedPatientResponse>(json, JsonOptions);

                    if (result == null)
                    {
                        _currentPage = 1;
                        _totalPages = 1;
                        _totalCount = 0;
                        PatientGrid.ItemsSource = null;
                        PatientGrid.Visibility = Visibility.Collapsed;
                        if (NoPatientMessage != null)
                            NoPatientMessage.Visibility = Visibility.Visible;
                        UpdatePaginationUi(1, 1, 0);
                        return;
                    }

                    // The requested page number replaces the response's value, and the page count
                    // is recomputed from TotalCount. For example, 45 patients with 20 per page
                    // gives ceil(2.25) = 3 pages, and a total of zero or less gives 1.
                    result.PageNumber = pageNumber;
                    result.TotalPages = result.TotalCount <= 0 ? 1 : (int)Math.Ceiling(result.TotalCount / (double)PageSize);

                    _currentPage = result.PageNumber;
                    _totalPages = Math.Max(1, result.TotalPages);
                    _totalCount = result.TotalCount;

                    if (_totalCount == 0)
                    {
                        PatientGrid.ItemsSource = null;
                        PatientGrid.Visibility = Visibility.Collapsed;
                        if (NoPatientMessage != null)
                            NoPatientMessage.Visibility = Visibility.Visible;
                        // The "not mapped" dialog only appears for card lookups; an empty text
                        // search just shows the message panel.
                        if (!string.IsNullOrWhiteSpace(cardUid))
                            MessageBox.Show("This card is not mapped to any patient.", "Card not mapped", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        PatientGrid.ItemsSource = result.PatientMasterData;
                        PatientGrid.Visibility = Visibility.Visible;
                        if (NoPatientMessage != null)
                            NoPatientMessage.Visibility = Visibility.Collapsed;
                    }

                    UpdatePaginationUi(_currentPage, _totalPages, _totalCount);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Only card-triggered loads clear the flag, so a text search never unblocks or
                // blocks card events.
                if (cardUid != null) _nfcProcessing = false;
            }
        }

        /// <summary>
        /// Shown at startup and after Clear. It differs from ShowEmptyResults only in its prompt
        /// text.
        /// </summary>
        private void ShowInitialEmptyState()
        {
            _currentPage = 1;
            _totalPages = 1;
            _totalCount = 0;
            PatientGrid.ItemsSource = null;
            PatientGrid.Visibility = Visibility.Collapsed;
            if (NoPatientMessage != null)
            {
                NoPatientMessage.Text = "Enter search criteria and click Search, or tap NFC card to see results.";
                NoPatientMessage.Visibility = Visibility.Visible;
            }
            UpdatePaginationUi(1, 1, 0);
        }

        /// <summary>
        /// Used when the API answers 401; it resets paging the same way as the initial state.
        /// </summary>
        private void ShowEmptyResults()
        {
            _currentPage = 1;
            _totalPages = 1;
            _totalCount = 0;
            PatientGrid.ItemsSource = null;
            PatientGrid.Visibility = Visibility.Collapsed;
            if (NoPatientMessage != null)
            {
                NoPatientMessage.Text = "No patient found.";
                NoPatientMessage.Visibility = Visibility.Visible;
            }
            UpdatePaginationUi(1, 1, 0);
        }

        private void UpdatePaginationUi(int currentPage, int totalPages, int totalCount)
        {
            // Returns before any pagination control is touched when the buttons are not available.
            if (PrevButton == null) return;
            PrevButton.IsEnabled = currentPage > 1;
            NextButton.IsEnabled = currentPage < totalPages && totalPages > 0;
            // For page 3 of 45 patients: from = 2*20+1 = 41 and to = min(60, 45) = 45, shown as
            // "41 – 45 of 45".
            int displayFrom = totalCount == 0 ? 0 : (currentPage - 1) * PageSize + 1;
            int displayTo = Math.Min(currentPage * PageSize, totalCount);
            PageInfoText.Text = totalCount == 0 ? "No patients" : $"{displayFrom} – {displayTo}  of  {totalCount}";
        }

        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            // The bounds come from the last successful load, so paging never asks for a page
            // outside the known range.
            if (_currentPage > 1)
                LoadPage(_currentPage - 1);
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (_currentPage < _totalPages)
                LoadPage(_currentPage + 1);
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // A new search always restarts at page 1 with the current box text.
            UpdateSearchPlaceholder();
            LoadPage(1);
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateSearchPlaceholder();
        }

        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter goes through the same path as clicking Search.
            if (e.Key == Key.Enter)
                SearchButton_Click(sender, e);
        }

        private void ClearFilter_Click(object sender, RoutedEventArgs e)
        {
            if (SearchBox != null) SearchBox.Text = "";
            if (TxtLastCardUid != null) TxtLastCardUid.Visibility = Visibility.Collapsed;
            UpdateSearchPlaceholder();
            // Clearing resets to the prompt without sending a request and hides the last card
            // label.
            ShowInitialEmptyState();
        }

        private void SearchBox_GotFocus(object sender, RoutedEventArgs e)
        {
            UpdateSearchPlaceholder();
        }

        private void SearchBox_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateSearchPlaceholder();
        }

        private void UpdateSearchPlaceholder()
        {
            if (SearchPlaceholder == null) return;
            // The placeholder shows whenever the box is empty or holds only whitespace, whatever
            // its focus.
            SearchPlaceholder.Visibility = string.IsNullOrWhiteSpace(SearchBox?.Text) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
