/*
 * One treatment entry within a patient visit, optionally linked to a patient treatment course. It
 * holds free-text doctor comments, patient feedback, allergies, x-ray and prescription references,
 * and treatment details.
 */
namespace AttendanceManagement.Domain.Entities;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

public class PatientVisitTreatment : BaseEntity
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }
    /// <summary>
    /// Identifies the owning visit, which is matched to the PatientVisit navigation at the end of
    /// the class.
    /// </summary>
    public int PatientVisitId { get; set; }     
    /// <summary>
    /// Nullable, so an entry can exist without any treatment course.
    /// </summary>
    public int? PatientTreatmentId { get; set; }            
    [ForeignKey("PatientTreatmentId")]      
    public PatientTreatmentMaster PatientTreatmentMaster { get; set; } = null!;
    public string? DoctorComment { get; set; }
    public string? PatientFeedback { get; set; }
    public string? Allergies { get; set; }
    public string? MapXray { get; set; }
    public string? MapPrescription { get; set; }
    public string? Treatments { get; set; }
    public PatientVisit PatientVisit { get; set; } = null!;
}
