/*
 * Lists the three attendance states a day can have; by default they are stored as 0, 1 and 2.
 */
namespace AttendanceManagement.Domain.Enums
{
    public enum AttendanceStatus
    {  
        Present,
        Absent,
        WeekOff
    }
}
