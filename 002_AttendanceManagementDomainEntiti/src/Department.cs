/*
 * Department entity with an integer key and an optional name.
 */
namespace AttendanceManagement.Domain.Entities;
using System.ComponentModel.DataAnnotations;
public class Department: BaseEntity
{
    [Key]
    public int ID { get; set; }
    public string? Name { get; set; }
}
