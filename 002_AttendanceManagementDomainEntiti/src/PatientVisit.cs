/*
 * One patient visit on a given date and time. It records the billed, received and balance amounts,
 * along with the treatment entries recorded during the visit.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AttendanceManagement.Domain.Entities;

public class PatientVisit : BaseEntity
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    /// <summary>
    /// There is no ForeignKey attribute; this id pairs with the Patient navigation only by its
    /// name.
    /// </summary>
    public int PatientId { get; set; }
    public DateOnly VisitDate { get; set; }
    public TimeSpan VisitTime { get; set; }
    public bool IsDeleted { get; set; }
    public int TotalAmount { get; set; }
    public int ReceivedAmount { get; set; }
    /// <summary>
    /// Stored as a value of its own rather than computed from TotalAmount and ReceivedAmount.
    /// </summary>
    public int Balance { get; set; }

    // Navigation properties
    public PatientMasterData Patient { get; set; } = null!;
    public ICollection<PatientVisitTreatment> Treatments { get; set; } = null!;
}
