/*
 * Maps an NFC card UID string key to a patient id; the UID starts out as an empty string.
 */
namespace AttendanceManagement.Domain.Entities;

using System.ComponentModel.DataAnnotations;
public class PatientNfcCardMapping : BaseEntity
{
    [Key]
    public string Uid { get; set; } = string.Empty;

    public int PatientId { get; set; }

}
