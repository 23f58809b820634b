/*
 * One page of patient visits with its paging numbers.
 */
namespace AttendanceManagement.Application.DTOs
{
    public class DTOPagedResult
    {
        public List<DTOPatientVisit> PatientVisit { get; set; } = new();
        public int TotalCount { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        /// <summary>
        /// Rounds up, so 21 items at 10 per page give 3 pages; a PageSize of 0 or less yields 0
        /// rather than dividing.
        /// </summary>
        public int TotalPages =>
               PageSize > 0
                   ? (int)Math.Ceiling((double)TotalCount / PageSize)
                   : 0;
    }
}
