/*
 * A treatment course for a patient, linking a patient to a treatment catalog entry. It has
 * optional start and end dates, the total amount, the amount paid, the balance due, a label and a
 * closing flag.
 */
namespace AttendanceManagement.Domain.Entities;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

public class PatientTreatmentMaster : BaseEntity
{
    /// <summary>
    /// The database generates this key on insert.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }
    /// <summary>
    /// The patient link can be empty because PatientId is nullable.
    /// </summary>
    public int? PatientId { get; set; }

    [ForeignKey("PatientId")]
    public PatientMasterData Patient { get; set; } = null!;
    public int? TreatmentId { get; set; }
    [ForeignKey("TreatmentId")]
    public TreatmentMasterData Treatment { get; set; } = null!;
    public DateOnly? StartDate { get; set; }
    public DateOnly? EndDate { get; set; }
    public int? TotalAmountOfTreatment { get; set; }
    public int? AmountPaidByPatient { get; set; }
    /// <summary>
    /// Stored as its own column; nothing here derives it from the total and paid amounts.
    /// </summary>
    public int? BalanceDue { get; set; }
    public string? Label { get; set; }
    public bool? CloseTreatment { get; set; }
}
