namespace AttendanceManagement.Domain.Entities;
/// <summary>
/// Audit dates shared by the entities; null until set.
/// </summary>
public abstract class BaseEntity
{
    public DateTime? CreatedDate { get; set; }
    public DateTime? UpdatedDate { get; set; }
}
