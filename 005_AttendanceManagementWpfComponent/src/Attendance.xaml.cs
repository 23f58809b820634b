/*
 * Marks attendance for the employee ID typed into the box by posting to that employee's attendance
 * endpoint, then reports the outcome in a message box. No authorization header is attached to this
 * request.
 */
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using AttendanceManagement.Wpf.Config;

namespace AttendanceManagement.Wpf.Components
{
    public partial class Attendance : UserControl
    {
        public Attendance()
        {
            InitializeComponent();
        }

        private async void MarkAttendance_Click(object sender, RoutedEventArgs e)
        {
            // Empty, non-numeric or out-of-range input such as "12a" fails the parse and stops
            // here.
            if (!int.TryParse(txtEmployeeId.Text, out int empId))
            {
                MessageBox.Show("Please Enter Employee ID");
                return;
            }

            BtnMarkAttendance.IsEnabled = false;

            try
            {
                using HttpClient client = new HttpClient();

                // The request has no body; the employee ID is carried only in the endpoint
                // address.
                HttpResponseMessage response = await client.PostAsync(
                    ApiConfig.Endpoints.EmployeeAttendance(empId),
                    null);

                if (response.IsSuccessStatusCode)
                {
                    // The reply body is read and discarded. On success the ID box is cleared for
                    // the next entry.
                    _ = await response.Content.ReadAsStringAsync();

                    MessageBox.Show("Attendance marked successfully");
                    txtEmployeeId.Clear();
                }
                else
                {
                    MessageBox.Show("Failed to mark attendance");
                }
            }
            catch (Exception ex)
            {
                // Connection failures and any other exception end up here, shown with the
                // exception's own message.
                MessageBox.Show("API not reachable.\n" + ex.Message);
            }
            finally
            {
                BtnMarkAttendance.IsEnabled = true;
            }
        }
    }
}
