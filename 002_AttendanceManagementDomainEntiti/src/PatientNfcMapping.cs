/*
 * Links a Guid key to a patient and records when the link was created and, optionally, when it was
 * last updated. Unlike the other entities here, it does not derive from BaseEntity.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AttendanceManagement.Domain.Entities;

public class PatientNfcMapping
{
    [Key]
    public Guid Uid { get; set; }

    [Required]
    public int PatientId { get; set; }

    [ForeignKey(nameof(PatientId))]
    public required PatientMasterData Patient { get; set; }

    [Required]
    public DateTime CreatedAt { get; set; }

    public DateTime? UpdatedAt { get; set; }
}
