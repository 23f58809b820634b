/*
 * Treatment master entry with a deleted flag and a cost that may be null.
 */
namespace AttendanceManagement.Application.DTOs
{
    public class TreatmentMasterDataDto
    {
        public int Id { get; set; }
        public string TreatmentName { get; set; } = string.Empty;
        public bool IsDeleted { get; set; }
        public int? Cost { get; set; }
    }
}
