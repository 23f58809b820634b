using System.Windows;
using AttendanceManagement.Wpf.Components;

namespace AttendanceManagement.Wpf
{
    public partial class App : Application
    {
        /// <summary>
        /// The application starts at the login window.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
