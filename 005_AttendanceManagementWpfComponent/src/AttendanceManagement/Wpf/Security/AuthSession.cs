using System;
using System.Linq;
using System.Windows;
using AttendanceManagement.Wpf.Components;
using AttendanceManagement.Wpf.Models;

namespace AttendanceManagement.Wpf.Security
{
    /// <summary>
    /// The signed-in user's session, filled by Login and shared by every screen.
    /// </summary>
    public static class AuthSession
    {
        public static string? JwtToken { get; set; }
        /// <summary>
        /// Null when the expiry is unknown.
        /// </summary>
        public static DateTimeOffset? ExpiresAt { get; set; }
        public static int UserId { get; set; }
        public static string? Username { get; set; }
        public static RoleItem? Role { get; set; }

        /// <summary>
        /// False when there is no token or no known expiry.
        /// </summary>
        public static bool IsExpired() =>
            !string.IsNullOrEmpty(JwtToken) && ExpiresAt.HasValue && ExpiresAt.Value <= DateTimeOffset.UtcNow;

        /// <summary>
        /// Clears the session, tells the user and goes back to the login window, closing every
        /// other window, as Logout does. The session is cleared first, so a second call (from a
        /// dialog and its owner, or while the message is open) finds no token and does nothing.
        /// </summary>
        public static void HandleSessionExpired()
        {
            if (string.IsNullOrEmpty(JwtToken)) return;
            JwtToken = null;
            ExpiresAt = null;
            UserId = 0;
            Username = null;
            Role = null;

            MessageBox.Show("Your session has expired. Please log in again.", "Session expired",
                MessageBoxButton.OK, MessageBoxImage.Warning);

            // The login window is shown before the others close, so the application never runs
            // out of windows. Newest first, so dialogs close before their owners.
            var login = new MainWindow();
            login.Show();
            foreach (var window in Application.Current.Windows.Cast<Window>().Reverse().ToList())
                if (window != login)
                    window.Close();
        }
    }
}
