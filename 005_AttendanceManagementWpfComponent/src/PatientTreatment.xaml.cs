/*
 * Edits the treatment record of one visit. The constructor loads the active treatment catalog.
 * Loading a visit fetches it, fills the patient's course grid, and fills a combo of open courses
 * headed by a sentinel with Id 0. Picking a real course fetches a prefill that fills the form and
 * sets _prefill. Save sends the form as multipart and then reloads the visit, which clears the
 * form again. The shared state is _visit, _prefill and the two chosen file paths, all reset by
 * ClearForm. EditingTreatmentId, derived from _visit and _prefill, decides between adding a
 * treatment and updating one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using AttendanceManagement.Wpf.Config;
using AttendanceManagement.Wpf.Models;
using AttendanceManagement.Wpf.Security;

namespace AttendanceManagement.Wpf.Components
{
    /// <summary>
    /// Records the treatment of one visit: either a new course (the first picked treatment names
    /// it) or the next treatment of an open course, prefilled from that course's latest one.
    /// </summary>
    public partial class PatientTreatment : UserControl
    {
        /// <summary>
        /// Case-insensitive, so JSON property names that differ from the models' only in case still
        /// bind.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// The loaded visit. It is null until a load succeeds, and Save refuses to run while it is
        /// null.
        /// </summary>
        private PatientVisitItem? _visit;
        /// <summary>
        /// The latest treatment of the selected course. Only a completed prefill request sets it,
        /// and ClearForm clears it.
        /// </summary>
        private PatientTreatmentPrefill? _prefill;
        /// <summary>
        /// Local paths picked in the file dialog, uploaded on save. Null means no new file for that
        /// slot.
        /// </summary>
        private string? _xrayPath;
        private string? _prescriptionPath;

        public PatientTreatment()
        {
            InitializeComponent();
            // The catalog load is not awaited, so LstTreatments stays empty until it returns.
            LoadTreatmentCatalog();
        }

        /// <summary>
        /// When the course's latest treatment belongs to this visit, saving updates it instead of
        /// adding another.
        /// </summary>
        private int? EditingTreatmentId =>
            _prefill != null && _visit != null && _prefill.PatientVisitId == _visit.Id ? _prefill.Id : null;

        private static HttpClient CreateClient()
        {
            var client = new HttpClient();
            if (!string.IsNullOrEmpty(AuthSession.JwtToken))
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AuthSession.JwtToken);
            return client;
        }

        /// <summary>
        /// Returns the body read as T, or null once the error was shown or the session handed off.
        /// </summary>
        private static async Task<T?> GetAsync<T>(string url) where T : class
        {
            using var client = CreateClient();
            var response = await client.GetAsync(url);
            // A 401 or a locally lapsed token goes to session-expiry handling and returns null,
            // the same as an error. Callers therefore stop on null without showing anything
            // further.
            if (response.StatusCode == HttpStatusCode.Unauthorized || AuthSession.IsExpired())
            {
                AuthSession.HandleSessionExpired();
                return null;
            }
            var json = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                // The error is shown here, so callers need no message of their own.
                MessageBox.Show(string.IsNullOrWhiteSpace(json) ? response.StatusCode.ToString() : json, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            // A body of JSON null also yields null.
            return JsonSerializer.Deserialize<T>(json, JsonOptions);
        }

        private async void LoadTreatmentCatalog()
        {
            try
            {
                var list = await GetAsync<List<TreatmentCatalogItem>>(ApiConfig.Endpoints.GetTreatments);
                // Deleted entries are filtered out, and a null result leaves the list empty.
                // Selections and prefill ids are matched against this filtered list.
                LstTreatments.ItemsSource = list?.Where(t => !t.IsDeleted).ToList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void LoadVisit_Click(object sender, RoutedEventArgs e)
        {
            // Checked before any request, so bad input leaves the current visit loaded.
            if (!int.TryParse(VisitIdBox.Text?.Trim(), out var visitId))
            {
                MessageBox.Show("Please enter a valid Visit ID.", "Visit ID required", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            try
            {
                await LoadVisitAsync(visitId);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Loads the visit, lists its patient's courses and offers the open ones, after a "new
        /// course" entry with Id 0.
        /// </summary>
        private async Task LoadVisitAsync(int visitId)
        {
            // Clearing first means a failed load shows nothing from the previous visit. Because
            // _visit is null at this point, ClearForm also blanks the amount boxes.
            _visit = null;
            CourseGrid.ItemsSource = null;
            CmbCourse.ItemsSource = null;
            ClearForm();
            TxtVisitInfo.Text = "";

            var visit = await GetAsync<PatientVisitItem>(ApiConfig.Endpoints.GetPatientVisitById(visitId));
            if (visit == null) return;
            _visit = visit;
            TxtVisitInfo.Text = $"Visit {visit.Id} on {visit.VisitDate} – {visit.PatientName} (patient {visit.PatientId})";

            var courses = await GetAsync<List<PatientTreatmentCourse>>(ApiConfig.Endpoints.PatientTreatmentMasterByPatient(visit.PatientId));
            // Each step stops on null. A failed course request leaves the visit info on screen but
            // no course list or course choice.
            if (courses == null) return;
            CourseGrid.ItemsSource = courses;
            var open = await GetAsync<List<PatientTreatmentCourse>>(ApiConfig.Endpoints.PatientTreatmentMasterOpen(visit.PatientId));
            if (open == null) return;
            // The sentinel's Id is 0, which both the selection handler and Save read as a new
            // course.
            open.Insert(0, new PatientTreatmentCourse { Label = "(new course)" });
            CmbCourse.ItemsSource = open;
            // Selecting index 0 raises SelectionChanged. Its ClearForm now sees _visit and fills
            // the amount boxes from the visit.
            CmbCourse.SelectedIndex = 0;
        }

        private async void CmbCourse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs before anything else, so switching to the new-course entry drops the previous
            // course's prefill, files and selections.
            ClearForm();
            if (CmbCourse.SelectedItem is not PatientTreatmentCourse course || course.Id == 0) return;
            try
            {
                var prefill = await GetAsync<PatientTreatmentPrefill>(ApiConfig.Endpoints.PatientTreatmentMasterPrefill(course.Id));
                // Another course may have been picked while the request ran.
                if (prefill == null || CmbCourse.SelectedItem != course) return;
                // Stored before EditingTreatmentId is read below, because that property depends on
                // it.
                _prefill = prefill;
                TxtDoctorComment.Text = prefill.DoctorComment;
                TxtPatientFeedback.Text = prefill.PatientFeedback;
                TxtAllergies.Text = prefill.Allergies;
                // Matches against whatever catalog has loaded. If the catalog has not arrived yet,
                // nothing gets selected.
                var catalog = LstTreatments.Items.Cast<TreatmentCatalogItem>().ToList();
                // For example, "3, 7,,12" yields 3, 7 and 12. Ids that are not in the catalog,
                // such as deleted treatments, are skipped.
                foreach (var id in (prefill.Treatments ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries))
                {
                    // The comparison is on text, so an id sent as "07" would not match 7.
                    var item = catalog.FirstOrDefault(t => t.Id.ToString() == id);
                    if (item != null) LstTreatments.SelectedItems.Add(item);
                }
                // An update keeps both stored files; a new treatment of the course keeps its prescription.
                if (EditingTreatmentId != null && !string.IsNullOrEmpty(prefill.MapXray))
                    TxtXrayFile.Text = "(stored)";
                if (!string.IsNullOrEmpty(prefill.MapPrescription))
                    TxtPrescriptionFile.Text = "(stored)";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ClearForm()
        {
            // Clearing the prefill makes EditingTreatmentId null until a new prefill arrives.
            _prefill = null;
            _xrayPath = null;
            _prescriptionPath = null;
            TxtDoctorComment.Text = "";
            TxtPatientFeedback.Text = "";
            TxtAllergies.Text = "";
            TxtXrayFile.Text = "";
            TxtPrescriptionFile.Text = "";
            LstTreatments.SelectedItems.Clear();
            ChkCloseTreatment.IsChecked = false;
            // The amounts are the visit's own; saving sets them on the visit.
            TxtTotalAmount.Text = _visit?.TotalAmount.ToString() ?? "";
            TxtReceivedAmount.Text = _visit?.ReceivedAmount.ToString() ?? "";
        }

        private void ChooseFile_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "Images and PDF|*.jpg;*.jpeg;*.png;*.bmp;*.pdf|All files|*.*" };
            if (dialog.ShowDialog() != true) return;
            // One handler serves both buttons. Any sender other than BtnXray sets the prescription
            // file.
            if (sender == BtnXray)
            {
                _xrayPath = dialog.FileName;
                // Only the file name is shown, while the full path is kept for the upload.
                TxtXrayFile.Text = Path.GetFileName(dialog.FileName);
            }
            else
            {
                _prescriptionPath = dialog.FileName;
                TxtPrescriptionFile.Text = Path.GetFileName(dialog.FileName);
            }
        }

        /// <summary>
        /// A blank box means no amount; anything else must be a whole number.
        /// </summary>
        private static bool TryReadAmount(TextBox box, out int? amount)
        {
            // Example: " 150 " reads as 150, a blank box reads as null and is valid, and "12.5" or
            // "1,000" fails.
            amount = null;
            var text = box.Text?.Trim();
            if (string.IsNullOrEmpty(text)) return true;
            if (!int.TryParse(text, out var value)) return false;
            amount = value;
            return true;
        }

        /// <summary>
        /// Sends the form as multipart, with field names as the server's Create/Update
        /// PatientTreatmentFormDto: POST for a new treatment, PUT to its id for an update.
        /// </summary>
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            if (_visit == null)
            {
                MessageBox.Show("Load a visit first.", "Treatment", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            var treatmentIds = LstTreatments.SelectedItems.Cast<TreatmentCatalogItem>().Select(t => t.Id).ToList();
            if (treatmentIds.Count == 0)
            {
                MessageBox.Show("Select at least one treatment.", "Treatment", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // If either amount box is invalid, nothing is sent.
            if (!TryReadAmount(TxtTotalAmount, out var total) || !TryReadAmount(TxtReceivedAmount, out var received))
            {
                MessageBox.Show("Amounts must be whole numbers.", "Treatment", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // Both the sentinel and an empty selection give 0, so PatientTreatmentId is left out
            // below and the request names no course.
            var courseId = (CmbCourse.SelectedItem as PatientTreatmentCourse)?.Id ?? 0;
            // Read once before any await, so the Id field and the choice between PUT and POST come
            // from the same value.
            var editId = EditingTreatmentId;

            // The button stays disabled until the request ends, so a double click cannot send the
            // form twice.
            BtnSave.IsEnabled = false;
            try
            {
                using var form = new MultipartFormDataContent();
                void Add(string name, string? value)
                {
                    // Null values are left out of the form. Text boxes give empty strings, and
                    // those are still sent.
                    if (value != null) form.Add(new StringContent(value), name);
                }
                void AddFile(string name, string? path)
                {
                    // Disposing the form at the end of the try also disposes these file streams. A
                    // file that cannot be opened throws here, and the catch block reports it.
                    if (path != null) form.Add(new StreamContent(File.OpenRead(path)), name, Path.GetFileName(path));
                }

                // The Id field is sent only on an update.
                if (editId != null) Add("Id", editId.Value.ToString());
                Add("PatientVisitId", _visit.Id.ToString());
                Add("DoctorComment", TxtDoctorComment.Text);
                Add("PatientFeedback", TxtPatientFeedback.Text);
                Add("Allergies", TxtAllergies.Text);
                // The first id names the treatment of a new course.
                Add("Treatments", string.Join(",", treatmentIds));
                Add("TotalAmount", total?.ToString());
                Add("ReceivedAmount", received?.ToString());
                Add("PatientTreatmentId", courseId > 0 ? courseId.ToString() : null);
                Add("CloseTreatment", ChkCloseTreatment.IsChecked == true ? "true" : "false");
                if (editId != null)
                {
                    // A non-null EditingTreatmentId implies _prefill is set, which the ! relies
                    // on. The stored file names are sent back with the update, and a null name is
                    // left out.
                    Add("ExistingXrayFileNames", _prefill!.MapXray);
                    Add("ExistingPrescriptionFileNames", _prefill.MapPrescription);
                }
                else
                {
                    // A new treatment of an open course carries the course's stored prescription
                    // names. A new course has no prefill, so this field is omitted.
                    Add("MapPrescription", _prefill?.MapPrescription);
                }
                AddFile("XrayFile", _xrayPath);
                AddFile("PrescriptionFile", _prescriptionPath);

                using var client = CreateClient();
                var response = editId != null
                    ? await client.PutAsync(ApiConfig.Endpoints.PatientTreatmentById(editId.Value), form)
                    : await client.PostAsync(ApiConfig.Endpoints.PatientTreatment, form);
                // Same handoff as in GetAsync: a 401 or lapsed token ends the save with no
                // message.
                if (response.StatusCode == HttpStatusCode.Unauthorized || AuthSession.IsExpired())
                {
                    AuthSession.HandleSessionExpired();
                    return;
                }
                var text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    MessageBox.Show(string.IsNullOrWhiteSpace(text) ? response.StatusCode.ToString() : text, "Save failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                MessageBox.Show("Treatment saved.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                // Reloading resets the form and fetches both course lists again.
                await LoadVisitAsync(_visit.Id);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Re-enabled on every path, including the session-expiry return.
                BtnSave.IsEnabled = true;
            }
        }
    }
}
