/*
 * Maps an NFC card UID string, which is the key, to an employee id.
 */
namespace AttendanceManagement.Domain.Entities;
using System.ComponentModel.DataAnnotations;
public class NfcCardMapping: BaseEntity
{
    [Key]
    public string Uid { get; set; } = null!;
    public int EmpId { get; set; }
}
