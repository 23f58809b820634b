/*
 * A dialog that collects an employee's name, phone and email, either empty for a new record or
 * prefilled from an existing employee for editing. Save copies the three text boxes into a new
 * Employee and closes with DialogResult true. Cancel closes with false and leaves NewEmployee
 * null. The fields are copied as typed.
 */
using System.Windows;

namespace AttendanceManagement.Wpf.Components
{
    public partial class AddEmployeeWindow : Window
    {
        public Models.Employee? NewEmployee { get; private set; }
        private bool IsEditMode { get; set; }
        private int EmployeeId { get; set; }

        public AddEmployeeWindow()
        {
            InitializeComponent();
            IsEditMode = false;
        }

        /// <summary>
        /// Runs the parameterless constructor first, then remembers EmpId and switches to edit
        /// mode.
        /// </summary>
        public AddEmployeeWindow(Models.Employee employee) : this()
        {
            IsEditMode = true;
            EmployeeId = employee.EmpId;
            NameTextBox.Text = employee.EmpName;
            PhoneTextBox.Text = employee.PhoneNumber;
            EmailTextBox.Text = employee.Email;
            Title = "Edit Employee";
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            NewEmployee = new Models.Employee
            {
                EmpName = NameTextBox.Text,
                PhoneNumber = PhoneTextBox.Text,
                Email = EmailTextBox.Text
            };
            
            // The EmpId is copied only in edit mode, so a new employee keeps the default id.
            if (IsEditMode)
            {
                NewEmployee.EmpId = EmployeeId;
            }
            
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
