/*
 * Catalog entry for a treatment with a name, a deletion flag and an optional cost.
 */
namespace AttendanceManagement.Domain.Entities;

public class TreatmentMasterData : BaseEntity
{
    public int Id { get; set; }
    public string TreatmentName { get; set; } = null!;
    public bool IsDeleted { get; set; }
    public int? Cost { get; set; }
}
