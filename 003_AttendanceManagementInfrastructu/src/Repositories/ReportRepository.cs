/*
 * Builds a treatment income report over an inclusive date range, using only non-deleted visits.
 * Each visit's received amount is split evenly across that visit's treatment rows. The rows are
 * then grouped by treatment and summed, and the report totals are derived from the grouped items.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure.Repositories
{
    public class ReportRepository : IReportRepository
    {
        private readonly AppDbContext _context;

        public ReportRepository(AppDbContext context)
        {
            _context = context;
        }

        public async Task<GetReportResponseDto> GetReportAsync(DateOnly startDate, DateOnly endDate)
        {
            // Visit ids are loaded into memory first so the next query can filter the junction
            // rows with Contains on this list.
            var visitIds = await _context.PatientVisit
                .Where(v => !v.IsDeleted && v.VisitDate >= startDate && v.VisitDate <= endDate)
                .Select(v => v.Id)
                .ToListAsync();

            // Query the visit-treatment junction table directly
            var rows = await _context.PatientVisitTreatment
                .Where(vtm => visitIds.Contains(vtm.PatientVisitId))
                .Select(vtm => new
                {
                    TreatmentId = vtm.PatientTreatmentMaster != null ? vtm.PatientTreatmentMaster.TreatmentId : null,
                    TreatmentName = vtm.PatientTreatmentMaster != null && vtm.PatientTreatmentMaster.Treatment != null
                        ? vtm.PatientTreatmentMaster.Treatment.TreatmentName : null,
                    PatientId = vtm.PatientVisit.PatientId,
                    ReceivedAmount = vtm.PatientVisit.ReceivedAmount,
                    VisitId = vtm.PatientVisitId
                })
                .ToListAsync();

            // Counts treatment rows per visit; every key comes from the same rows, so the lookup
            // below always finds a count.
            var visitTreatmentCounts = rows
                .GroupBy(r => r.VisitId)
                .Select(g => new { VisitId = g.Key, Count = g.Count() })
                .ToDictionary(x => x.VisitId, x => x.Count);

            var result = rows
                .Select(r =>
                {
                    var treatmentCountForVisit = visitTreatmentCounts.TryGetValue(r.VisitId, out var count)
                        ? count
                        : 0;

                    // Example: a visit with ReceivedAmount 300 and three treatment rows credits
                    // 100 to each of those treatments.
                    var allocatedIncome = treatmentCountForVisit > 0
                        ? r.ReceivedAmount / treatmentCountForVisit
                        : 0;

                    // Rows with no treatment master get a null id and name and fall into one
                    // shared group; Count counts rows, while Patients counts distinct patients in
                    // the group.
                    return new
                    {
                        r.TreatmentId,
                        r.TreatmentName,
                        r.PatientId,
                        AllocatedIncome = allocatedIncome
                    };
                })
                .GroupBy(x => new { x.TreatmentId, x.TreatmentName })
                .Select(g => new ReportItemDto
                {
                    Treatment = g.Key.TreatmentName,
                    Count = g.Count(),
                    Patients = g.Select(x => x.PatientId).Distinct().Count(),
                    TotalIncome = g.Sum(x => x.AllocatedIncome)
                })
                .OrderBy(x => x.Treatment)
                .ToList();

            // PortionsIncome is 70 percent of total income, rounded by Math.Round's default
            // to-even rule: a total of 1005 gives 703.5, which rounds to 704. PatientCount sums
            // treatment rows, not distinct patients.
            return new GetReportResponseDto
            {
                PortionsIncome = Math.Round(result.Sum(x => x.TotalIncome) * 0.7m),
                PatientCount = result.Sum(x => x.Count),
                PatientIncome = result.Sum(x => x.TotalIncome),
                DataSource = GetReportResponseDto.DataSourceEfCoreFallback,
                Items = result
            };
        }
    }
}
