/*
 * Window that hosts the main menu: on construction it shows or hides two groups of menu buttons
 * based on DashboardConfig flags, and each button's click handler replaces whatever sits in
 * MainContentGrid with a newly built view. Views are never reused, so switching away and back
 * discards any state the earlier instance held. Logout asks for confirmation, then swaps this
 * window for a new MainWindow.
 */
using System.Windows;
using System.Windows.Controls;
using AttendanceManagement.Wpf.Config;

namespace AttendanceManagement.Wpf.Components
{
    /// <summary>
    /// Interaction logic for Dashboard.xaml
    /// </summary>
    public partial class Dashboard : Window
    {
        public Dashboard()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because the Btn fields it sets are only assigned
            // once the XAML has been loaded.
            ApplyDashboardConfig();
        }

        private void ApplyDashboardConfig()
        {
            // Employee/Attendance modules: BtnEmployees, BtnDepartments, BtnMapCard, BtnAttendance
            var empVisibility = DashboardConfig.ShowExtendedModules ? Visibility.Visible : Visibility.Collapsed;
            BtnEmployees.Visibility = empVisibility;
            BtnDepartments.Visibility = empVisibility;
            BtnMapCard.Visibility = empVisibility;
            BtnAttendance.Visibility = empVisibility;

            // Patient modules: BtnPatients, BtnPatientVisits, BtnPatientTreatment, BtnPatientPunchIn, BtnReport
            var patVisibility = DashboardConfig.ShowPatientModules ? Visibility.Visible : Visibility.Collapsed;
            BtnPatients.Visibility      = patVisibility;
            BtnPatientVisits.Visibility = patVisibility;
            BtnPatientTreatment.Visibility = patVisibility;
            BtnPatientPunchIn.Visibility = patVisibility;
            BtnReport.Visibility        = patVisibility;
            // BtnUsers and BtnChangePassword are not in the list above but also follow the patient
            // flag, so they are collapsed whenever ShowPatientModules is false.
            BtnUsers.Visibility         = patVisibility;
            BtnChangePassword.Visibility = patVisibility;
        }

        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps the grid to a single child, so a new view never stacks on top
            // of the previous one; every navigation handler below follows the same clear-then-add
            // pattern.
            MainContentGrid.Children.Clear();
            MainContentGrid.Children.Add(new HomeView());
        }

        private void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("Are you sure you want to logout?", "Confirm Logout", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // The new MainWindow is shown before this one closes; under WPF's default
                // OnLastWindowClose shutdown mode, closing first with no other window open would
                // end the application.
                new MainWindow().Show();
                this.Close();
            }
        }

        private void GetEmployees_Click(object sender, RoutedEventArgs e)
        {
            MainContentGrid.Children.Clear();
            MainContentGrid.Children.Add(new Employee());
        }

        private void GetPatients_Click(object sender, RoutedEventArgs e)
        {
            MainContentGrid.Children.Clear();
            MainContentGrid.Children.Add(new Patient());
        }

        private void GetPatientVisits_Click(object sender, RoutedEventArgs e)
        {
            MainContentGrid.Children.Clear();
            MainContentGrid.Children.Add(new PatientVisit());
        }

        private void GetPatientTreatment_Click(object sender, RoutedEventArgs e)
        {
            MainContentGrid.Children.Clear();
            MainContentGrid.Children.Add(new PatientTreatment());
        }

        private void Report_Click(object sender, RoutedEventArgs e)
        {
            MainContentGrid.Children.Clear();
            MainContentGrid.Children.Add(new Report());
        }

        private void Users_Click(object sender, RoutedEventArgs e)
        {
            MainContentGrid.Children.Clear();
            MainContentGrid.Children.Add(new UserManagement());
        }

        private void ChangePassword_Click(object sender, RoutedEventArgs e)
        {
            MainContentGrid.Children.Clear();
            MainContentGrid.Children.Add(new ChangePassword());
        }

        private void PatientPunchIn_Click(object sender, RoutedEventArgs e)
        {
            MainContentGrid.Children.Clear();
            // Both punch-in views are built up front and hosted in a two-tab control, so switching
            // tabs keeps each instance alive until another menu item clears the grid.
            var tabs = new TabControl { Margin = new Thickness(5) };
            tabs.Items.Add(new TabItem { Header = "Card punch-in", Content = new PatientNfcPunch() });
            tabs.Items.Add(new TabItem { Header = "Patient ID",    Content = new PatientIdPunch() });
            MainContentGrid.Children.Add(tabs);
        }

        private void GetDepartments_Click(object sender, RoutedEventArgs e)
        {
            MainContentGrid.Children.Clear();
            MainContentGrid.Children.Add(new Department());
        }

        private void CardPunch_Click(object sender, RoutedEventArgs e)
        {
            MainContentGrid.Children.Clear();
            // AllowMapping is set through the initializer, so it is already true by the time the
            // control is added to the visual tree.
            MainContentGrid.Children.Add(new NfcPunch { AllowMapping = true });
        }

        private void Attendance_Click(object sender, RoutedEventArgs e)
        {
            MainContentGrid.Children.Clear();
            MainContentGrid.Children.Add(new Attendance());
        }
    }
}
