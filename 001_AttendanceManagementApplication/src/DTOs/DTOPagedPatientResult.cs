/*
 * A page of patient records plus TotalCount, the size of the whole result set.
 */
namespace AttendanceManagement.Application.DTOs
{
    public class DTOPagedPatientResult
    {
        public List<PatientMasterDataDTO> PatientMasterData { get; set; }
        public int TotalCount { get; set; }
    }
}
