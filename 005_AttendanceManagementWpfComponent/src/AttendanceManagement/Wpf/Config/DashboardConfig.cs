namespace AttendanceManagement.Wpf.Config
{
    /// <summary>
    /// Centralises module / tab visibility flags so they can be toggled from one place
    /// without touching every use-site.
    /// </summary>
    public static class DashboardConfig
    {
        /// <summary>
        /// When true, Admin Users and Department management tabs are shown.
        /// </summary>
        public static bool ShowExtendedModules { get; set; } = false;

        /// <summary>
        /// When true, the Employee tab in the side-rail nav is shown before login.
        /// </summary>
        public static bool ShowEmployeeTabBeforeLogin { get; set; } = false;

        /// <summary>
        /// When true, the Patient tab in the side-rail nav is shown before login.
        /// </summary>
        public static bool ShowPatientTabBeforeLogin { get; set; } = true;

        /// <summary>
        /// When true, the Patient tab and Patient sub-nav dropdown are shown
        /// after login on the main dashboard.
        /// </summary>
        public static bool ShowPatientModules { get; set; } = true;
    }
}
