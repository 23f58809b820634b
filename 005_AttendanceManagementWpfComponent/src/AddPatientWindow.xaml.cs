/*
 * A dialog that adds or edits a patient. The two constructors set the mode, default or prefill the
 * fields, and decide which card button is shown. Both save buttons run the same checks, build
 * PatientModel from the trimmed inputs and close with DialogResult true. They differ only in
 * OpenMapCardAfterSave. In edit mode a map card button opens MapPatientCardWindow for the current
 * patient while this dialog stays open, and records whether mapping succeeded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AttendanceManagement.Wpf.Models;

namespace AttendanceManagement.Wpf.Components
{
    public partial class AddPatientWindow : Window
    {
        public Models.Patient? PatientModel { get; private set; }
        /// <summary>True when user used &quot;Save &amp; map card&quot;; caller should open map card after save.</summary>
        public bool OpenMapCardAfterSave { get; private set; }
        /// <summary>True when MAP CARD succeeded during this dialog session; list may still need refresh.</summary>
        public bool CardMappedDuringSession { get; private set; }
        private bool IsEditMode { get; set; }
        private int PatientId { get; set; }

        /// <summary>
        /// The values the gender combo box offers. The first entry is the default and also the
        /// fallback for values that don't match.
        /// </summary>
        private static readonly string[] GenderOptions = { "Male", "Female", "Others" };

        public AddPatientWindow()
        {
            InitializeComponent();
            IsEditMode = false;
            // A new patient starts with today's date as DOB; the edit constructor overwrites it.
            DobDatePicker.SelectedDate = DateTime.Today;
            GenderComboBox.ItemsSource = GenderOptions;
            GenderComboBox.SelectedIndex = 0;
            BtnSaveAndMapCard.Visibility = Visibility.Visible;
            BtnMapCard.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs the add-mode setup first, then overwrites it. Null optional fields become empty
        /// text, and the save-and-map button is swapped for the plain map button.
        /// </summary>
        public AddPatientWindow(Models.Patient patient) : this()
        {
            IsEditMode = true;
            PatientId = patient.PatientId;
            NameTextBox.Text = patient.Name;
            AddressTextBox.Text = patient.Address ?? string.Empty;
            Phone1TextBox.Text = patient.PhoneNumber1;
            Phone2TextBox.Text = patient.PhoneNumber2 ?? string.Empty;
            DobDatePicker.SelectedDate = patient.Dob;
            // A stored value is selected only if it matches an option exactly after trimming. For
            // example, " Female " selects Female, but "female" falls back to Male.
            var genderStored = (patient.Gender ?? string.Empty).Trim();
            GenderComboBox.SelectedItem = GenderOptions.Contains(genderStored) ? genderStored : GenderOptions[0];
            EmailTextBox.Text = patient.Email ?? string.Empty;
            Title = "Edit Patient";
            BtnSaveAndMapCard.Visibility = Visibility.Collapsed;
            BtnMapCard.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The checks run in order and report only the first failure. With both name and phone
        /// empty, the message is "Name is required."
        /// </summary>
        private bool ValidateRequiredFields(out string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(NameTextBox.Text))
            {
                errorMessage = "Name is required.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(Phone1TextBox.Text))
            {
                errorMessage = "Phone 1 is required.";
                return false;
            }

            if (DobDatePicker.SelectedDate == null)
            {
                errorMessage = "DOB (Date of Birth) is required.";
                return false;
            }

            if (GenderComboBox.SelectedItem == null || string.IsNullOrWhiteSpace(GenderComboBox.SelectedItem.ToString()))
            {
                errorMessage = "Gender is required.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Fields are trimmed, so a name typed as "  Ann " is saved as "Ann". A missing date or
        /// gender falls back to today or the first gender option. The PatientId is set only in edit
        /// mode.
        /// </summary>
        private void BuildPatientModel()
        {
            PatientModel = new Models.Patient
            {
                Name = NameTextBox.Text?.Trim() ?? string.Empty,
                Address = AddressTextBox.Text?.Trim() ?? string.Empty,
                PhoneNumber1 = Phone1TextBox.Text?.Trim() ?? string.Empty,
                PhoneNumber2 = Phone2TextBox.Text?.Trim() ?? string.Empty,
                Dob = DobDatePicker.SelectedDate ?? DateTime.Today,
                Gender = GenderComboBox.SelectedItem as string ?? GenderOptions[0],
                Email = EmailTextBox.Text?.Trim() ?? string.Empty
            };

            if (IsEditMode)
            {
                PatientModel.PatientId = PatientId;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (!ValidateRequiredFields(out var validationError))
            {
                MessageBox.Show(validationError, "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // This is set before building the model so that the caller, after a true DialogResult,
            // can tell which button closed the dialog.
            OpenMapCardAfterSave = false;
            BuildPatientModel();
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Shown only in add mode. The caller is expected to open card mapping once the patient has
        /// been saved.
        /// </summary>
        private void SaveAndMapCard_Click(object sender, RoutedEventArgs e)
        {
            if (!ValidateRequiredFields(out var validationError))
            {
                MessageBox.Show(validationError, "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            OpenMapCardAfterSave = true;
            BuildPatientModel();
            DialogResult = true;
            Close();
        }

        private void MapCard_Click(object sender, RoutedEventArgs e)
        {
            // The map button is made visible only by the edit constructor, so PatientId here is
            // the id of the patient being edited. The name comes from the text box as it stands,
            // which may include unsaved edits.
            var window = new MapPatientCardWindow(PatientId, NameTextBox.Text ?? "")
            {
                Owner = this
            };
            window.ShowDialog();
            // The flag is only ever set to true. One successful mapping stays recorded even if the
            // dialog is later cancelled.
            if (window.CardMappedSuccessfully)
            {
                CardMappedDuringSession = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
