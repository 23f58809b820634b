/*
 * Computes dashboard figures for patients, visits, OPD visits and treatment records by running
 * read-only Entity Framework queries against an injected database context. Every query uses
 * AsNoTracking, and every visit query skips soft-deleted visits. Month-bounded queries build an
 * inclusive first-to-last-day DateOnly range and compare it with visit dates, or with treatment
 * EndDate or UpdatedDate. The OPD figures first look up the ID of the treatment named "OPD" and
 * then search comma-separated treatment ID strings for it. The share breakdowns group records by
 * treatment in one query, then fetch the treatment names in a second query.
 */
using AttendanceManagement.Domain.Entities;
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure.Repositories;

/// <summary>
/// Each public method builds its own queries and returns new DTOs, so the methods keep no state
/// between calls apart from the shared context.
/// </summary>
public class DashboardRepository : IDashboardRepository
{
    /// <summary>
    /// All methods run their queries through this one context, one awaited query at a time, because
    /// an EF Core DbContext does not allow concurrent operations.
    /// </summary>
    private readonly AppDbContext _context;
    public DashboardRepository(AppDbContext context) { _context = context; }

    public async Task<DashboardQuickViewDto> GetQuickViewAsync()
    {
        // DateTime.Now is the server's local clock, so "this month" follows the server's time zone
        // and not UTC.
        var now = DateTime.Now;
        
        // Create DateOnly objects for filtering
        var firstDayOfMonth = new DateOnly(now.Year, now.Month, 1);
        // Moving to the first of the next month and stepping back one day gives the true last day,
        // including leap years. For example, 2024-02-01 becomes 2024-03-01 and then 2024-02-29.
        var lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddDays(-1);
        
        // Get total (non-deleted) patient count
        var totalPatients = await _context.PatientMasterData
            .AsNoTracking()
            .CountAsync(patient => !patient.IsDeleted);
        
        // Get visits for current month
        var visitsThisMonthQuery = _context.PatientVisit
            .AsNoTracking()
            .Where(visit => !visit.IsDeleted 
                        && visit.VisitDate >= firstDayOfMonth 
                        && visit.VisitDate <= lastDayOfMonth);
        
        // visitsThisMonthQuery is a deferred IQueryable, so this count and the next each send
        // their own database query. Projecting to PatientId before Distinct counts a patient with
        // several visits this month only once.
        var patientsVisitedThisMonth = await visitsThisMonthQuery
            .Select(visit => visit.PatientId)
            .Distinct()
            .CountAsync();
        
        // This counts every visit row in the month, so a patient seen three times adds three here
        // but only one to patientsVisitedThisMonth.
        var totalVisitsThisMonth = await visitsThisMonthQuery
            .CountAsync();
        
        // Get OPD count
        var opdTreatmentId = await _context.TreatmentMasterData
            .AsNoTracking()
            .Where(treatment => treatment.TreatmentName == "OPD" 
                            && !treatment.IsDeleted)
            .Select(treatment => (int?)treatment.Id)
            .FirstOrDefaultAsync();
        
        // If no undeleted treatment is named "OPD", this stays 0 and the OPD query is skipped.
        var opds = 0;
        if (opdTreatmentId.HasValue)
        {
            // Treatments holds IDs as comma-separated text, so the ID is compared as a string. The
            // four tests match it as the whole value, the first entry, the last entry, or a middle
            // entry. With ID 3, the values "3", "3,7", "7,3" and "7,3,9" match, but "13" and "30"
            // do not.
            var opdIdStr = opdTreatmentId.Value.ToString();
            
            // Distinct on PatientVisitId makes a visit that has several matching treatment rows
            // count as one OPD.
            opds = await _context.PatientVisitTreatment
                .AsNoTracking()
                .Where(visitTreatment => visitTreatment.PatientVisit != null
                                     && !visitTreatment.PatientVisit.IsDeleted
                                     && visitTreatment.PatientVisit.VisitDate >= firstDayOfMonth
                                     && visitTreatment.PatientVisit.VisitDate <= lastDayOfMonth
                                     && visitTreatment.Treatments != null
                                     && (visitTreatment.Treatments == opdIdStr 
                                         || visitTreatment.Treatments.StartsWith(opdIdStr + ",")
                                         || visitTreatment.Treatments.EndsWith("," + opdIdStr)
                                         || visitTreatment.Treatments.Contains("," + opdIdStr + ",")))
                .Select(visitTreatment => visitTreatment.PatientVisitId)
                .Distinct()
                .CountAsync();
        }
        
        // Get open treatments count
        var openTreatments = await _context.PatientTreatmentMaster
            .AsNoTracking()
            .CountAsync(patientTreatment => 
                patientTreatment.CloseTreatment != true);
        
        // Get closed treatments this month (by EndDate)
        var closedTreatmentsThisMonth = await _context.PatientTreatmentMaster
            .AsNoTracking()
            .CountAsync(patientTreatment =>
                patientTreatment.CloseTreatment == true &&
                ((patientTreatment.EndDate.HasValue &&
                  patientTreatment.EndDate.Value >= firstDayOfMonth &&
                  patientTreatment.EndDate.Value <= lastDayOfMonth) ||
                 (!patientTreatment.EndDate.HasValue &&
                  patientTreatment.UpdatedDate.HasValue &&
                  DateOnly.FromDateTime(patientTreatment.UpdatedDate.Value) >= firstDayOfMonth &&
                  DateOnly.FromDateTime(patientTreatment.UpdatedDate.Value) <= lastDayOfMonth) ||
                 (!patientTreatment.EndDate.HasValue && !patientTreatment.UpdatedDate.HasValue)));

        // Open treatments are counted across all time, unlike the closed count, which is limited
        // to the current month.
        return new DashboardQuickViewDto
        {
            TotalPatients = totalPatients,
            PatientsVisitedThisMonth = patientsVisitedThisMonth,
            TotalVisitsThisMonth = totalVisitsThisMonth,
            OPDs = opds,
            OpenTreatments = openTreatments,
            ClosedTreatmentsThisMonth = closedTreatmentsThisMonth
        };
    }

    public async Task<List<PatientsVisitedByMonthDto>> GetPatientsVisitedByMonthAsync()
    {
        // The grouping covers every non-deleted visit in history. Each group counts distinct
        // patients, and months with no visits produce no entry instead of a zero.
        return await _context.PatientVisit
            .AsNoTracking()
            .Where(visit => !visit.IsDeleted)
            .GroupBy(visit => new { visit.VisitDate.Year, visit.VisitDate.Month })
            .Select(grouping => new PatientsVisitedByMonthDto
            {
                Year = grouping.Key.Year,
                Month = grouping.Key.Month,
                PatientCount = grouping.Select(visit => visit.PatientId).Distinct().Count()
            })
            .OrderBy(dto => dto.Year)
            .ThenBy(dto => dto.Month)
            .ToListAsync();
    }

    public async Task<List<DayCountDto>> GetPatientsVisitedByDayAsync(int year, int month)
    {
        // The DateOnly constructor throws ArgumentOutOfRangeException when month is outside 1–12
        // or year is outside the supported range, so callers must pass valid values.
        var firstDay = new DateOnly(year, month, 1);
        var lastDay = firstDay.AddMonths(1).AddDays(-1);

        // Count here is the number of visit rows per day, not distinct patients, so one patient
        // with two visits on a day adds 2. Days without visits are missing from the list.
        return await _context.PatientVisit
            .AsNoTracking()
            .Where(visit => !visit.IsDeleted 
                        && visit.VisitDate >= firstDay 
                        && visit.VisitDate <= lastDay)
            .GroupBy(visit => visit.VisitDate.Day)
            .Select(grouping => new DayCountDto
            {
                Day = grouping.Key,
                Count = grouping.Count()
            })
            .OrderBy(dto => dto.Day)
            .ToListAsync();
    }

    public async Task<List<DayCountDto>> GetOpdsByDayAsync(int year, int month)
    {
        // The same inclusive month range and the same argument rules apply as in
        // GetPatientsVisitedByDayAsync.
        var firstDay = new DateOnly(year, month, 1);
        var lastDay = firstDay.AddMonths(1).AddDays(-1);

        // Get OPD treatment ID from TreatmentMasterData
        var opdTreatmentId = await _context.TreatmentMasterData
            .AsNoTracking()
            .Where(treatment => treatment.TreatmentName == "OPD" 
                            && !treatment.IsDeleted)
            .Select(treatment => (int?)treatment.Id)
            .FirstOrDefaultAsync();

        // With no OPD treatment defined, an empty list is returned and the visit search is never
        // run.
        if (!opdTreatmentId.HasValue)
            return new List<DayCountDto>();

        // Convert OPD ID to string for comparison with CSV
        var opdIdStr = opdTreatmentId.Value.ToString();

        // Get PatientVisitTreatments that have OPD in Treatments field, grouped by day
        return await _context.PatientVisitTreatment
            .AsNoTracking()
            .Where(visitTreatment => visitTreatment.PatientVisit != null
                                  && !visitTreatment.PatientVisit.IsDeleted
                                  && visitTreatment.PatientVisit.VisitDate >= firstDay
                                  && visitTreatment.PatientVisit.VisitDate <= lastDay
                                  && visitTreatment.Treatments != null
                                  && (visitTreatment.Treatments == opdIdStr 
                                      || visitTreatment.Treatments.StartsWith(opdIdStr + ",")
                                      || visitTreatment.Treatments.EndsWith("," + opdIdStr)
                                      || visitTreatment.Treatments.Contains("," + opdIdStr + ",")))
            .Select(visitTreatment => new { visitTreatment.PatientVisit!.VisitDate.Day, visitTreatment.PatientVisitId })
            .Distinct()
            .GroupBy(x => x.Day)
            .Select(grouping => new DayCountDto
            {
                Day = grouping.Key,
                Count = grouping.Count() // Count of distinct visits with OPD treatment
            })
            .OrderBy(dto => dto.Day)
            .ToListAsync();
    }

    /// <summary>
    /// Counts open treatment records (CloseTreatment false or null) per TreatmentId and adds each
    /// type's percentage of the total. Records without a TreatmentId are excluded from both the
    /// counts and the total.
    /// </summary>
    public async Task<List<TreatmentShareDto>> GetOpenTreatmentsByTypeAsync()
    {
        // Get Treatments where CloseTreatment != true
        var groupedData = await _context.PatientTreatmentMaster
            .AsNoTracking()
            .Where(patientTreatment => patientTreatment.CloseTreatment != true 
                                && patientTreatment.TreatmentId != null)
            .GroupBy(patientTreatment => patientTreatment.TreatmentId!.Value)
            .Select(grouping => new { TreatmentId = grouping.Key, Count = grouping.Count() })
            .ToListAsync();

        // The sum is taken in memory from the grouped rows, so the percentages share this one
        // denominator.
        var total = groupedData.Sum(groupItem => groupItem.Count);
        
        // total is zero only when no group came back, and this check also keeps the division below
        // from running with a zero total.
        if (total == 0)
            return new List<TreatmentShareDto>();

        // Get treatment names separately
        var treatmentIds = groupedData.Select(groupItem => groupItem.TreatmentId).Distinct().ToList();
        // treatmentIds.Contains becomes a SQL IN filter. An ID with no matching row, or whose
        // treatment is soft-deleted, is absent from the dictionary and is shown as "Unknown"
        // below.
        var names = await _context.TreatmentMasterData
            .AsNoTracking()
            .Where(treatment => treatmentIds.Contains(treatment.Id) && !treatment.IsDeleted)
            .ToDictionaryAsync(treatment => treatment.Id, treatment => treatment.TreatmentName ?? "Unknown");

        // Calculate percentages and map to DTOs
        return groupedData
            .Select(groupItem => new TreatmentShareDto
            {
                TreatmentName = names.GetValueOrDefault(groupItem.TreatmentId, "Unknown"),
                Count = groupItem.Count,
                Percentage = Math.Round((100.0 * groupItem.Count) / total, 2)
            })
            .OrderByDescending(dto => dto.Count)
            .ToList();
    }

    /// <summary>
    /// Applies the same counting, name lookup and percentage steps as GetOpenTreatmentsByTypeAsync,
    /// but only to treatments closed in the given month.
    /// </summary>
    public async Task<List<TreatmentShareDto>> GetClosedTreatmentsByTypeAsync(int year, int month)
    {
        // Create DateOnly objects for filtering
        var firstDay = new DateOnly(year, month, 1);
        var lastDay = firstDay.AddMonths(1).AddDays(-1);

        // Get Treatments where CloseTreatment == true and closed in the selected month
        // Use EndDate if available, otherwise use UpdatedDate
        var groupedData = await _context.PatientTreatmentMaster
            .AsNoTracking()
            .Where(patientTreatment => 
                patientTreatment.CloseTreatment == true 
                && (
                    // EndDate is in the selected month
                    (patientTreatment.EndDate.HasValue && 
                     patientTreatment.EndDate.Value >= firstDay && 
                     patientTreatment.EndDate.Value <= lastDay)
                    ||
                    // EndDate is null, but UpdatedDate (DateTime?) when converted to DateOnly is in the month range
                    (!patientTreatment.EndDate.HasValue && 
                     patientTreatment.UpdatedDate.HasValue && 
                     DateOnly.FromDateTime(patientTreatment.UpdatedDate.Value) >= firstDay && 
                     DateOnly.FromDateTime(patientTreatment.UpdatedDate.Value) <= lastDay)
                    ||
                    // EndDate is null and UpdatedDate is null (closed but no specific date, counted in the selected month)
                    (!patientTreatment.EndDate.HasValue && 
                     !patientTreatment.UpdatedDate.HasValue)
                )
                && patientTreatment.TreatmentId != null)
            .GroupBy(patientTreatment => patientTreatment.TreatmentId!.Value)
            .Select(grouping => new { TreatmentId = grouping.Key, Count = grouping.Count() })
            .ToListAsync();

        // Percentages are rounded to two places, so counts of 1 and 2 give 33.33 and 66.67. The
        // rounded values need not add up to exactly 100.
        var total = groupedData.Sum(groupItem => groupItem.Count);
        
        if (total == 0)
            return new List<TreatmentShareDto>();

        // Get treatment names separately
        var treatmentIds = groupedData.Select(groupItem => groupItem.TreatmentId).Distinct().ToList();
        // Types with equal counts have no secondary sort key in the final OrderByDescending, so
        // their relative order is not fixed.
        var names = await _context.TreatmentMasterData
            .AsNoTracking()
            .Where(treatment => treatmentIds.Contains(treatment.Id) && !treatment.IsDeleted)
            .ToDictionaryAsync(treatment => treatment.Id, treatment => treatment.TreatmentName ?? "Unknown");

        // Calculate percentages and map to DTOs
        return groupedData
            .Select(groupItem => new TreatmentShareDto
            {
                TreatmentName = names.GetValueOrDefault(groupItem.TreatmentId, "Unknown"),
                Count = groupItem.Count,
                Percentage = Math.Round((100.0 * groupItem.Count) / total, 2)
            })
            .OrderByDescending(dto => dto.Count)
            .ToList();
    }
}
