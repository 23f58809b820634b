/*
 * A department with a numeric ID and a name.
 */
namespace AttendanceManagement.Wpf.Models
{
    public class Department
    {
        public int ID { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
