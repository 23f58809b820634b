/*
 * A dialog that collects a department name, either empty for a new department or prefilled from an
 * existing one for editing. Save builds a new Department from the text box and closes with
 * DialogResult true. Cancel closes with false and leaves NewDepartment null.
 */
using System.Windows;

namespace AttendanceManagement.Wpf.Components
{
    public partial class AddDepartmentWindow : Window
    {
        public Models.Department? NewDepartment { get; private set; }
        private bool IsEditMode { get; set; }
        private int DepartmentId { get; set; }

        public AddDepartmentWindow()
        {
            InitializeComponent();
            IsEditMode = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor first so the controls exist before NameTextBox
        /// is filled and the title changed.
        /// </summary>
        public AddDepartmentWindow(Models.Department department) : this()
        {
            IsEditMode = true;
            DepartmentId = department.ID;
            NameTextBox.Text = department.Name;
            Title = "Edit Department";
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            NewDepartment = new Models.Department
            {
                Name = NameTextBox.Text
            };
            
            // Only in edit mode is the stored ID copied, so the returned object refers to the
            // department being edited.
            if (IsEditMode)
            {
                NewDepartment.ID = DepartmentId;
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
