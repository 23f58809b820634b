namespace AttendanceManagement.Domain.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
/// <summary>
/// Login account. PasswordHash and the security keys are stored only as BCrypt hashes.
/// </summary>
public class User: BaseEntity
{
    [Key]
    public int Id { get; set; }
    public string Username { get; set; } = null!;
    public string PasswordHash { get; set; } = null!;
    public int? RoleId { get; set; }
    [ForeignKey("RoleId")]
    public Role? Role { get; set; }
    public bool IsDeleted { get; set; }
    public string? CardUid { get; set; }
    /// <summary>
    /// BCrypt hashes of the unused security keys, one per line; a key is removed once used.
    /// </summary>
    public string? SecurityKeyHashes { get; set; }
}
