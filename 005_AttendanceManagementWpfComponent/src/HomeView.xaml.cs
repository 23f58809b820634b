/*
 * Dashboard home panel that fetches summary counts from the API and draws drill-down charts on
 * demand. On load and on refresh, LoadQuickViewAsync zeroes the five count fields, requests the
 * quick-view record and fills them, keeping the month's total visit count in a field for later.
 * Each ViewInGraph handler first resets the shared chart panel to its loading state through
 * ShowChartPanel, then requests its own endpoint with a client from CreateClient. The parsed list
 * goes to one of three drawing routines: monthly bars grouped by year, one bar per label, or a pie
 * with a legend. A failed status, an empty list or an exception ends in ShowChartError instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace AttendanceManagement.Wpf.Components;

public partial class HomeView : UserControl
{
    /// <summary>
    /// Shared by every deserialization in this view, so camelCase or differently cased JSON
    /// property names map onto the DTO and item properties.
    /// </summary>
    private static readonly System.Text.Json.JsonSerializerOptions JsonOptions = new()
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase
    };

    // Graph colors: muted blues and teals
    private static readonly Color BarFillColor = Color.FromRgb(0x64, 0xB4, 0xC8); // daily bar charts
    /// <summary>
    /// Indexed by month minus one. The year-grouped chart and its month legend both use this array,
    /// so bar colors and legend swatches stay matched.
    /// </summary>
    private static readonly Color[] MonthColors = new Color[] // patients by month (January to December)
    {
        Color.FromRgb(0x46, 0x82, 0xB4), Color.FromRgb(0x64, 0xA0, 0xC8), Color.FromRgb(0x82, 0xB4, 0xD2),
        Color.FromRgb(0x50, 0xAA, 0xAA), Color.FromRgb(0x6E, 0xBE, 0xBE), Color.FromRgb(0x8C, 0xC8, 0xC8),
        Color.FromRgb(0x5A, 0x96, 0xBE), Color.FromRgb(0x78, 0xAF, 0xCD), Color.FromRgb(0x96, 0xC3, 0xDC),
        Color.FromRgb(0x5F, 0xA5, 0xB4), Color.FromRgb(0x7D, 0xB9, 0xC3), Color.FromRgb(0x9B, 0xC8, 0xD2)
    };
    /// <summary>
    /// Pie slices and legend rows pick a color by item index modulo five, so a sixth item reuses
    /// the first color.
    /// </summary>
    private static readonly Color[] PieColors = new Color[] // steel blue, soft blue, periwinkle, blue lavender, pale lilac
    {
        Color.FromRgb(0x41, 0x69, 0xA5), Color.FromRgb(0x5A, 0x78, 0xB4), Color.FromRgb(0x82, 0x96, 0xD2),
        Color.FromRgb(0xB4, 0xAA, 0xDC), Color.FromRgb(0xC8, 0xBE, 0xEB)
    };

    /// <summary>
    /// Filled only by ApplyData from the quick-view response and read by the patients-by-day chart
    /// as a fallback total. It stays 0 until a quick view has loaded.
    /// </summary>
    private int _totalVisitsThisMonth;

    public HomeView()
    {
        InitializeComponent();
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // The task is discarded rather than awaited; LoadQuickViewAsync catches its own
        // exceptions, so failures surface as the error text and message box.
        _ = LoadQuickViewAsync();
    }

    /// <summary>
    /// Callers own the returned client and dispose it with using, so each request gets a fresh
    /// instance.
    /// </summary>
    private HttpClient CreateClient()
    {
        var client = new HttpClient();
        // The bearer header is attached only when a token is present; with no token the request
        // goes out unauthenticated.
        if (!string.IsNullOrEmpty(AuthSession.JwtToken))
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);
        return client;
    }

    private void ShowLoading(bool show)
    {
        TxtLoading.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        // Showing the spinner also hides any earlier error, but hiding it leaves the error text as
        // it is.
        if (show)
            TxtError.Visibility = Visibility.Collapsed;
    }

    private void ShowError(string message)
    {
        TxtError.Text = message;
        // An empty message hides the error line, so ShowError("") clears it. Any call also hides
        // the loading text.
        TxtError.Visibility = string.IsNullOrEmpty(message) ? Visibility.Collapsed : Visibility.Visible;
        TxtLoading.Visibility = Visibility.Collapsed;
    }

    private void ApplyData(DashboardQuickViewDto? dto)
    {
        // A null DTO (for example a JSON body of "null") leaves the zeros set by SetCountsToZero
        // and keeps the refresh button hidden.
        if (dto == null) return;
        TxtTotalPatients.Text = dto.TotalPatients.ToString();
        TxtPatientsVisitedThisMonth.Text = dto.PatientsVisitedThisMonth.ToString();
        TxtOPDs.Text = dto.OPDs.ToString();
        TxtOpenTreatments.Text = dto.OpenTreatments.ToString();
        TxtClosedTreatmentsThisMonth.Text = dto.ClosedTreatmentsThisMonth.ToString();
        _totalVisitsThisMonth = dto.TotalVisitsThisMonth;
        // The bottom refresh button appears only after a successful load has filled the counts.
        BtnRefreshBottom.Visibility = Visibility.Visible;
    }

    private void SetCountsToZero()
    {
        TxtTotalPatients.Text = "0";
        TxtPatientsVisitedThisMonth.Text = "0";
        TxtOPDs.Text = "0";
        TxtOpenTreatments.Text = "0";
        TxtClosedTreatmentsThisMonth.Text = "0";
    }

    public async Task LoadQuickViewAsync()
    {
        ShowLoading(true);
        ShowError("");
        // Zeroing before the request means a failed or thrown request never leaves counts from an
        // earlier load on screen.
        SetCountsToZero();
        try
        {
            using var client = CreateClient();
            var response = await client.GetAsync(ApiConfig.Endpoints.DashboardQuickView);
            // The body is read before the status check, but on failure only the numeric status
            // code is shown.
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                // ShowError also hides the loading text, so the early return needs no separate
                // ShowLoading(false).
                ShowError($"Failed to load quick view ({(int)response.StatusCode}).");
                return;
            }
            var dto = System.Text.Json.JsonSerializer.Deserialize<DashboardQuickViewDto>(body, JsonOptions);
            ShowLoading(false);
            ShowError("");
            ApplyData(dto);
        }
        catch (Exception ex)
        {
            ShowLoading(false);
            ShowError("Error: " + ex.Message);
            // Exceptions are reported twice: inline in the error line and as a modal warning
            // dialog.
            MessageBox.Show("Could not load dashboard quick view: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    private async void Refresh_Click(object sender, RoutedEventArgs e)
    {
        await LoadQuickViewAsync();
    }

    private void CloseChart_Click(object sender, RoutedEventArgs e)
    {
        ChartPanel.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Every chart handler calls this before its request. It clears both canvases and the legend,
    /// hides the chart and the total box, and shows the loading text, so nothing from an earlier
    /// chart remains while the new one loads.
    /// </summary>
    private void ShowChartPanel(string title)
    {
        TxtChartTitle.Text = title;
        TxtChartError.Visibility = Visibility.Collapsed;
        TxtChartError.Text = "";
        TxtChartLoading.Visibility = Visibility.Visible;
        ChartContainer.Visibility = Visibility.Collapsed;
        BarChartCanvas.Visibility = Visibility.Collapsed;
        BarChartCanvas.Children.Clear();
        PieChartPanel.Visibility = Visibility.Collapsed;
        PieChartCanvas.Children.Clear();
        PieLegendList.ItemsSource = null;
        TotalVisitsBorder.Visibility = Visibility.Collapsed;
        ChartPanel.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Only the bar canvas is cleared here. The pie canvas was already emptied by ShowChartPanel at
    /// the start of the same request.
    /// </summary>
    private void ShowChartError(string message)
    {
        TxtChartLoading.Visibility = Visibility.Collapsed;
        TxtChartError.Text = message;
        TxtChartError.Visibility = Visibility.Visible;
        ChartContainer.Visibility = Visibility.Collapsed;
        BarChartCanvas.Children.Clear();
    }

    /// <summary>
    /// First year drawn on the year-grouped chart. Data from earlier years is filtered out.
    /// </summary>
    private const int StartYear = 2018;

    private void ShowTotalPatientsGroupedByYear(List<PatientsVisitedByMonthItem> list)
    {
        TxtChartLoading.Visibility = Visibility.Collapsed;
        TxtChartError.Visibility = Visibility.Collapsed;
        BarChartCanvas.Children.Clear();
        BarChartCanvas.Visibility = Visibility.Visible;
        PieChartPanel.Visibility = Visibility.Collapsed;
        BarChartLegendPanel.Visibility = Visibility.Visible;

        int currentYear = DateTime.Now.Year;
        // One group per year from StartYear through the current year inclusive. For example, a
        // current year of 2025 gives 8 groups, 2018 through 2025.
        var years = Enumerable.Range(StartYear, currentYear - StartYear + 1).ToList();
        if (years.Count == 0)
        {
            ChartContainer.Visibility = Visibility.Visible;
            return;
        }

        // Builds year to (month to count). Rows outside the year range are dropped. A repeated
        // month within one year would make the inner ToDictionary throw, and the calling handler
        // reports that as a chart error.
        var byYearMonth = list
            .Where(x => x.Year >= StartYear && x.Year <= currentYear)
            .GroupBy(x => x.Year)
            .ToDictionary(
                g => g.Key,
                g => g.ToDictionary(x => x.Month, x => x.PatientCount));

        // Starting at 1 rather than 0 keeps the height ratio finite when every count is zero; all
        // bars then have zero computed height.
        double maxVal = 1;
        foreach (var year in years)
            for (int m = 1; m <= 12; m++)
            {
                if (byYearMonth.TryGetValue(year, out var monthDict) && monthDict.TryGetValue(m, out var c))
                    maxVal = Math.Max(maxVal, c);
            }

        const double groupWidth = 129;
        const double plotHeight = 248;
        const double gapBetweenYears = 24;
        // Width of all groups with gaps between them only. For 8 years, 8 × 153 − 24 = 1200, and
        // canvasW = 52 + 1200 + 24 = 1276.
        double totalWidth = years.Count * (groupWidth + gapBetweenYears) - gapBetweenYears;
        const double leftMargin = 52;
        double canvasW = leftMargin + totalWidth + gapBetweenYears;
        const double canvasH = 340;
        BarChartCanvas.Width = canvasW;
        BarChartCanvas.Height = canvasH;
        const double top = 40;

        for (int yearIndex = 0; yearIndex < years.Count; yearIndex++)
        {
            int year = years[yearIndex];
            // Each year group starts 153 px after the previous one. Year index 1 starts at 52 +
            // 153 = 205.
            double groupLeft = leftMargin + yearIndex * (groupWidth + gapBetweenYears);
            for (int month = 1; month <= 12; month++)
            {
                int count = 0;
                if (byYearMonth.TryGetValue(year, out var monthDict) && monthDict.TryGetValue(month, out var c))
                    count = c;
                // Heights scale against the largest monthly count in any year. With maxVal 200 and
                // count 50, barH = 0.25 × 248 = 62 and barTop = 40 + 248 − 62 = 226, so bars grow
                // upward from a common baseline at y = 288.
                double barH = maxVal > 0 ? (count / maxVal) * plotHeight : 0;
                double barLeft = groupLeft + (month - 1) * 11; // 12 bars, ~8px wide, ~129px per year group
                double barTop = top + plotHeight - barH;
                // A minimum height of 1 px keeps months with zero visits visible as a thin line.
                var rect = new Rectangle { Width = 8, Height = Math.Max(1, barH), Fill = new SolidColorBrush(MonthColors[month - 1]) };
                Canvas.SetLeft(rect, barLeft);
                Canvas.SetTop(rect, barTop);
                BarChartCanvas.Children.Add(rect);
                // Counts are labelled only on bars at least 14 px tall, placed 12 px above the
                // bar, so small bars carry no crowded text.
                if (barH >= 14 && count > 0)
                {
                    var countLabel = new TextBlock
                    {
                        Text = count.ToString(),
                        FontSize = 8,
                        FontWeight = FontWeights.SemiBold,
                        Foreground = new SolidColorBrush(Colors.Black)
                    };
                    Canvas.SetLeft(countLabel, barLeft - 2);
                    Canvas.SetTop(countLabel, barTop - 12);
                    BarChartCanvas.Children.Add(countLabel);
                }
            }
            var yearLabel = new TextBlock
            {
                Text = year.ToString(),
                FontSize = 11,
                FontWeight = FontWeights.SemiBold,
                Foreground = new SolidColorBrush(Color.FromRgb(50, 50, 50))
            };
            // Offsets the year text 52.5 px into its group, (129 − 24) / 2, roughly under the
            // middle bars.
            Canvas.SetLeft(yearLabel, groupLeft + (groupWidth - gapBetweenYears) / 2);
            Canvas.SetTop(yearLabel, top + plotHeight + 6);
            BarChartCanvas.Children.Add(yearLabel);
        }

        var yAxisLabel = new TextBlock
        {
            Text = "Number of patients",
            FontSize = 10,
            Foreground = new SolidColorBrush(Color.FromRgb(80, 80, 80)),
            RenderTransform = new RotateTransform(-90),
            RenderTransformOrigin = new Point(0.5, 0.5)
        };
        Canvas.SetLeft(yAxisLabel, 6);
        Canvas.SetTop(yAxisLabel, top + plotHeight / 2 - 45);
        BarChartCanvas.Children.Add(yAxisLabel);

        var monthNames = new[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
        // PieLegendItem is reused as the row type here, pairing each month color with its short
        // name.
        BarChartMonthLegend.ItemsSource = Enumerable.Range(0, 12)
            .Select(i => new PieLegendItem { ColorBrush = new SolidColorBrush(MonthColors[i]), Label = monthNames[i] })
            .ToList();

        ChartContainer.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Assumes values has at least as many entries as labels, since values[i] is read for every
    /// label. The canvas is fixed at 520 × 340 regardless of bar count.
    /// </summary>
    private void ShowBarChart(string[] labels, double[] values)
    {
        TxtChartLoading.Visibility = Visibility.Collapsed;
        TxtChartError.Visibility = Visibility.Collapsed;
        BarChartCanvas.Children.Clear();
        BarChartCanvas.Visibility = Visibility.Visible;
        PieChartPanel.Visibility = Visibility.Collapsed;
        BarChartLegendPanel.Visibility = Visibility.Collapsed;
        BarChartCanvas.Width = 520;
        BarChartCanvas.Height = 340;
        // No labels gives an empty but visible chart area, not an error.
        if (labels == null || labels.Length == 0)
        {
            ChartContainer.Visibility = Visibility.Visible;
            return;
        }
        double maxVal = values.Length > 0 ? values.Max() : 1;
        // An all-zero or negative series is scaled against 1, so every bar draws at its 2 px
        // minimum.
        if (maxVal <= 0) maxVal = 1;
        double plotWidth = 440;
        double plotHeight = 256;
        int n = labels.Length;
        // Bars take 70% of their slot but never less than 10 px. For 31 days the slot is 440 / 31
        // ≈ 14.19 px, and 0.7 of that is 9.93, so bars are 10 px wide.
        double barWidth = Math.Max(10, plotWidth / n * 0.7);
        const double top = 36;
        for (int i = 0; i < n; i++)
        {
            // Centers bar i in slot i after a 56 px left margin. For 31 bars, bar 0 starts at 56 +
            // 7.10 − 5 ≈ 58.1.
            double left = 56 + (i + 0.5) * (plotWidth / n) - barWidth / 2;
            double h = maxVal > 0 ? (values[i] / maxVal) * plotHeight : 0;
            double y = top + plotHeight - h;
            var rect = new Rectangle { Width = barWidth, Height = Math.Max(2, h), Fill = new SolidColorBrush(BarFillColor) };
            Canvas.SetLeft(rect, left);
            Canvas.SetTop(rect, y);
            BarChartCanvas.Children.Add(rect);
            // Values are rounded to whole numbers for the label above each bar.
            int countVal = (int)Math.Round(values[i]);
            var valLabel = new TextBlock { Text = countVal.ToString(), FontSize = 11, FontWeight = FontWeights.SemiBold, Foreground = new SolidColorBrush(Colors.Black) };
            // Centers the value text by estimating 6 px per character, then places it 20 px above
            // the bar top.
            Canvas.SetLeft(valLabel, left + (barWidth - valLabel.Text.Length * 6) / 2);
            Canvas.SetTop(valLabel, y - 20);
            BarChartCanvas.Children.Add(valLabel);
            // Labels longer than 10 characters are cut to 9 plus an ellipsis, so category text
            // fits under its bar.
            var labelText = labels[i].Length > 10 ? labels[i].Substring(0, 9) + "…" : labels[i];
            var txt = new TextBlock { Text = labelText, FontSize = 10, Foreground = new SolidColorBrush(Color.FromRgb(60, 60, 60)) };
            Canvas.SetLeft(txt, Math.Max(0, left - 4));
            Canvas.SetTop(txt, top + plotHeight + 6);
            BarChartCanvas.Children.Add(txt);
        }
        var yAxisLabel = new TextBlock
        {
            Text = "Number of patients",
            FontSize = 10,
            Foreground = new SolidColorBrush(Color.FromRgb(80, 80, 80)),
            RenderTransform = new RotateTransform(-90),
            RenderTransformOrigin = new Point(0.5, 0.5)
        };
        Canvas.SetLeft(yAxisLabel, 8);
        Canvas.SetTop(yAxisLabel, top + plotHeight / 2 - 40);
        BarChartCanvas.Children.Add(yAxisLabel);
        ChartContainer.Visibility = Visibility.Visible;
    }

    private void ShowPieChart(List<TreatmentByTypeItem> items, string title)
    {
        TxtChartLoading.Visibility = Visibility.Collapsed;
        TxtChartError.Visibility = Visibility.Collapsed;
        BarChartCanvas.Visibility = Visibility.Collapsed;
        PieChartPanel.Visibility = Visibility.Visible;
        PieChartCanvas.Children.Clear();
        // An empty list shows an empty pie area with no legend rather than an error.
        if (items == null || items.Count == 0)
        {
            PieLegendList.ItemsSource = null;
            ChartContainer.Visibility = Visibility.Visible;
            return;
        }
        double total = items.Sum(x => x.Count);
        // With all counts zero, total becomes 1 so the divisions stay finite. Every sweep is then
        // 0, and every slice is skipped.
        if (total <= 0) total = 1;
        double startAngle = 0;
        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            double pct = (item.Count / total) * 100;
            // Each slice's angle is its share of 360°. With counts summing to 40, an item with 10
            // gives pct 25 and sweep 90°.
            double sweep = (item.Count / total) * 360;
            // Zero-count items draw nothing and do not advance startAngle, but they still appear
            // in the legend below.
            if (sweep <= 0) continue;
            var color = PieColors[i % PieColors.Length];
            // Subtracting 90° moves angle 0 from the right edge to the top of the circle. With
            // screen y pointing down, slices are laid out clockwise from twelve o'clock.
            double a1 = (startAngle - 90) * Math.PI / 180;
            // A lone slice stops just short of the full circle: an arc that ends where it starts
            // draws nothing.
            double a2 = (startAngle + Math.Min(sweep, 359.99) - 90) * Math.PI / 180;
            // Center (140, 140) and radius 115 fix the pie within a 280 px square region.
            const double cx = 140, cy = 140, r = 115;
            double x1 = cx + r * Math.Cos(a1), y1 = cy + r * Math.Sin(a1);
            double x2 = cx + r * Math.Cos(a2), y2 = cy + r * Math.Sin(a2);
            var path = new Path
            {
                Fill = new SolidColorBrush(color),
                Stroke = new SolidColorBrush(Color.FromRgb(0xF0, 0xF0, 0xF0)),
                StrokeThickness = 1
            };
            var geom = new System.Windows.Media.PathGeometry();
            // Each slice is a closed wedge: a line from the center to the arc start, a clockwise
            // arc to the arc end, and a line back to the center.
            geom.Figures.Add(new System.Windows.Media.PathFigure
            {
                StartPoint = new Point(cx, cy),
                Segments = new System.Windows.Media.PathSegmentCollection
                {
                    new System.Windows.Media.LineSegment(new Point(x1, y1), true),
                    new System.Windows.Media.ArcSegment
                    {
                        Point = new Point(x2, y2),
                        Size = new System.Windows.Size(r, r),
                        IsLargeArc = sweep > 180,
                        SweepDirection = System.Windows.Media.SweepDirection.Clockwise
                    },
                    new System.Windows.Media.LineSegment(new Point(cx, cy), true)
                }
            });
            path.Data = geom;
            PieChartCanvas.Children.Add(path);
            double mid = (startAngle + sweep / 2 - 90) * Math.PI / 180;
            // Percentage labels sit at 55% of the radius along the slice's middle angle, shifted
            // left 15 px and up 8 px to roughly center the text.
            double rad = r * 0.55;
            double lx = cx + rad * Math.Cos(mid);
            double ly = cy + rad * Math.Sin(mid);
            // Shares under 0.5% would round to "0%", so they get no label.
            var pctText = pct >= 0.5 ? $"{pct:F0}%" : "";
            if (!string.IsNullOrEmpty(pctText))
            {
                var pctLabel = new TextBlock { Text = pctText, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = new SolidColorBrush(Colors.White), HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
                Canvas.SetLeft(pctLabel, lx - 15);
                Canvas.SetTop(pctLabel, ly - 8);
                PieChartCanvas.Children.Add(pctLabel);
            }
            startAngle += sweep;
        }
        // Legend rows use the server-supplied Percentage, not the pct computed above. Colors use
        // the same index rule as the slices, so swatches match their wedges.
        var legendItems = items.Select((item, i) => new PieLegendItem
        {
            ColorBrush = new SolidColorBrush(PieColors[i % PieColors.Length]),
            Label = $"{item.TreatmentName} {item.Percentage:F0}%"
        }).ToList();
        PieLegendList.ItemsSource = legendItems;
        ChartContainer.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Row model for both legends: a swatch brush and its text.
    /// </summary>
    private sealed class PieLegendItem
    {
        public SolidColorBrush ColorBrush { get; set; } = null!;
        public string Label { get; set; } = "";
    }

    private async void ViewInGraph_TotalPatients_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        ShowChartPanel("Total Patients by Month");
        try
        {
            using var client = CreateClient();
            var response = await client.GetAsync(ApiConfig.Endpoints.DashboardPatientsVisitedByMonth);
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                ShowChartError($"Failed ({(int)response.StatusCode})");
                return;
            }
            // An empty list shows "No data" instead of an empty grid of years.
            var list = System.Text.Json.JsonSerializer.Deserialize<List<PatientsVisitedByMonthItem>>(body, JsonOptions) ?? new List<PatientsVisitedByMonthItem>();
            if (list.Count == 0)
            {
                ShowChartError("No data");
                return;
            }
            ShowTotalPatientsGroupedByYear(list);
        }
        catch (Exception ex)
        {
            ShowChartError(ex.Message);
        }
    }

    private async void ViewInGraph_PatientsThisMonth_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        var now = DateTime.Now;
        // Uses local time for both the title and the requested year and month, so the chart always
        // covers the current calendar month.
        ShowChartPanel($"Patients Visited by Day ({now:MMM yyyy})");
        try
        {
            using var client = CreateClient();
            var url = ApiConfig.Endpoints.DashboardPatientsVisitedByDay(now.Year, now.Month);
            var response = await client.GetAsync(url);
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                ShowChartError($"Failed ({(int)response.StatusCode})");
                return;
            }
            var list = System.Text.Json.JsonSerializer.Deserialize<List<DayCountItem>>(body, JsonOptions) ?? new List<DayCountItem>();
            int daysInMonth = DateTime.DaysInMonth(now.Year, now.Month);
            // A day listed twice would make ToDictionary throw, which the catch shows as a chart
            // error.
            var dict = list.ToDictionary(x => x.Day, x => x.Count);
            // One label per calendar day, with DaysInMonth handling month length and leap years.
            // Days missing from the response are drawn as 0, so February 2024 gives 29 bars.
            var labels = Enumerable.Range(1, daysInMonth).Select(d => d.ToString()).ToArray();
            var values = Enumerable.Range(1, daysInMonth).Select(d => (double)(dict.TryGetValue(d, out var c) ? c : 0)).ToArray();
            ShowBarChart(labels, values);
            int totalPatients = list.Sum(x => x.Count);
            // The total box shows the sum of the daily counts. When that sum is 0, it falls back
            // to the quick-view total stored by ApplyData, which is itself 0 if no quick view has
            // loaded.
            int useTotal = totalPatients > 0 ? totalPatients : _totalVisitsThisMonth;
            TxtTotalVisitsThisMonth.Text = useTotal.ToString();
            TotalVisitsBorder.Visibility = Visibility.Visible;
        }
        catch (Exception ex)
        {
            ShowChartError(ex.Message);
        }
    }

    private async void ViewInGraph_OPDs_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        var now = DateTime.Now;
        ShowChartPanel($"OPDs by Day ({now:MMM yyyy})");
        try
        {
            using var client = CreateClient();
            var url = ApiConfig.Endpoints.DashboardOpdsByDay(now.Year, now.Month);
            var response = await client.GetAsync(url);
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                ShowChartError($"Failed ({(int)response.StatusCode})");
                return;
            }
            var list = System.Text.Json.JsonSerializer.Deserialize<List<DayCountItem>>(body, JsonOptions) ?? new List<DayCountItem>();
            int daysInMonth = DateTime.DaysInMonth(now.Year, now.Month);
            // Same day-filling as the patients chart: every day of the current month gets a bar,
            // and days absent from the response are zero.
            var dict = list.ToDictionary(x => x.Day, x => x.Count);
            var labels = Enumerable.Range(1, daysInMonth).Select(d => d.ToString()).ToArray();
            var values = Enumerable.Range(1, daysInMonth).Select(d => (double)(dict.TryGetValue(d, out var c) ? c : 0)).ToArray();
            ShowBarChart(labels, values);
        }
        catch (Exception ex)
        {
            ShowChartError(ex.Message);
        }
    }

    private async void ViewInGraph_OpenTreatments_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        ShowChartPanel("Open Treatments by Type");
        try
        {
            using var client = CreateClient();
            var response = await client.GetAsync(ApiConfig.Endpoints.DashboardOpenTreatmentsByType);
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                ShowChartError($"Failed ({(int)response.StatusCode})");
                return;
            }
            var list = System.Text.Json.JsonSerializer.Deserialize<List<TreatmentByTypeItem>>(body, JsonOptions) ?? new List<TreatmentByTypeItem>();
            // Unlike ShowPieChart's own empty branch, an empty response here is reported as "No
            // data".
            if (list.Count == 0)
            {
                ShowChartError("No data");
                return;
            }
            ShowPieChart(list, "Open Treatments by Type");
        }
        catch (Exception ex)
        {
            ShowChartError(ex.Message);
        }
    }

    private async void ViewInGraph_ClosedTreatments_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        var now = DateTime.Now;
        ShowChartPanel($"Closed Treatments by Type ({now:MMM yyyy})");
        try
        {
            using var client = CreateClient();
            // Closed treatments are requested for the current local year and month only, while
            // open treatments take no date arguments.
            var url = ApiConfig.Endpoints.DashboardClosedTreatmentsByType(now.Year, now.Month);
            var response = await client.GetAsync(url);
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                ShowChartError($"Failed ({(int)response.StatusCode})");
                return;
            }
            var list = System.Text.Json.JsonSerializer.Deserialize<List<TreatmentByTypeItem>>(body, JsonOptions) ?? new List<TreatmentByTypeItem>();
            if (list.Count == 0)
            {
                ShowChartError("No data");
                return;
            }
            ShowPieChart(list, "Closed Treatments by Type");
        }
        catch (Exception ex)
        {
            ShowChartError(ex.Message);
        }
    }
}
