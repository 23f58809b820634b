/*
 * Patient record with name, address, phone numbers, age, birth date, gender and email. Required
 * marks the columns that must have a value, and MaxLength caps the length of stored text.
 */
namespace AttendanceManagement.Domain.Entities;

using System.ComponentModel.DataAnnotations;

public class PatientMasterData : BaseEntity
{
    [Key]
    public int PatientId { get; set; }
    [Required]
    [MaxLength(200)]
    public string Name { get; set; } = null!;
    [MaxLength(500)]
    public string? Address { get; set; }
    [Required]
    [MaxLength(20)]
    public string PhoneNumber1 { get; set; } = null!;
    [MaxLength(20)]
    public string? PhoneNumber2 { get; set; }
    /// <summary>
    /// Age is stored on its own; this class does not compute it from DOB.
    /// </summary>
    public int Age { get; set; }
    public DateOnly? DOB { get; set; }
    [Required]
    [MaxLength(10)]
    public string Gender { get; set; } = null!;
    [MaxLength(200)]
    public string? Email { get; set; }
    public bool IsDeleted { get; set; }
    /// <summary>
    /// Nullable Guid, separate from the integer PatientId key.
    /// </summary>
    public Guid? UId { get; set; }
}
