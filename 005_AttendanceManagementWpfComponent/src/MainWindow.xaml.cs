using System;
using System.Windows;
using System.Windows.Controls;
using AttendanceManagement.Wpf.Config;

namespace AttendanceManagement.Wpf.Components
{
    /// <summary>
    /// The login window: the start of the application and where Logout and an expired session
    /// come back to.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Tabs open before login; card punching and the patient search need no session to
            // start.
            if (DashboardConfig.ShowEmployeeTabBeforeLogin)
                MainTabs.Items.Add(new TabItem { Header = "Employee", Content = new NfcPunch() });
            if (DashboardConfig.ShowPatientTabBeforeLogin)
                MainTabs.Items.Add(new TabItem { Header = "Patient", Content = new FindPatientView() });
        }

        /// <summary>
        /// The dashboard is shown before this window closes, so a window stays open throughout.
        /// </summary>
        private void Login_LoginSuccessful(object? sender, EventArgs e)
        {
            new Dashboard().Show();
            Close();
        }
    }
}
