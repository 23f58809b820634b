using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure.Repositories
{
    /// <summary>
    /// Repository implementation for <see cref="PatientVisit"/> entities.
    /// </summary>
    public class PatientVisitRepository : IPatientVisitRepository
    {
        /// <summary>
        /// Database context for data access operations.
        /// </summary>
        private readonly AppDbContext _context;

        /// <summary>
        /// Initializes a new instance of <see cref="PatientVisitRepository"/>.
        /// </summary>
        /// <param name="context">Application database context.</param>
        public PatientVisitRepository(AppDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Creates a new <see cref="PatientVisit"/> record and persists it.
        /// </summary>
        /// <param name="visit">Visit entity.</param>
        /// <returns>The saved <see cref="PatientVisit"/> entity.</returns>
        public async Task<PatientVisit> AddVisitAsync(PatientVisit visit)
        {
            await _context.PatientVisit.AddAsync(visit);
            await _context.SaveChangesAsync();
            return visit;
        }

        /// <summary>
        /// Returns all non-deleted visits; multiple visits per patient are included.
        /// </summary>
        /// <returns>List of all active <see cref="PatientVisit"/> entities.</returns>
        public async Task<List<PatientVisit>> GetAllVisitsAsync()
        {
            // Visit id is the last sort key, so visits with the same date and time still come back
            // in a fixed order.
            // SQLite cannot order by a TimeSpan; its stored text (hh:mm:ss.fffffff) sorts the same.
            return await _context.PatientVisit
                .Where(v => !v.IsDeleted)
                .OrderByDescending(v => v.VisitDate)
                .ThenByDescending(v => v.VisitTime.ToString())
                .ThenByDescending(v => v.Id)
                .ToListAsync();
        }

        /// <summary>
        /// Returns all non-deleted visits enriched with patient name and NFC card UID.
        /// </summary>
        /// <returns>List of tuples containing the visit entity, patient name and card UID.</returns>
        public async Task<List<(PatientVisit Visit, string? PatientName, string? CardUid)>>
            GetEnrichedVisitsAsync()
        {
            var visits = await _context.PatientVisit
                .Where(v => !v.IsDeleted)
                .OrderByDescending(v => v.VisitDate)
                .ThenByDescending(v => v.VisitTime.ToString())
                .ThenByDescending(v => v.Id)
                .ToListAsync();

            // The patient ids are collected once, so names and cards are fetched in two queries
            // rather than one per visit.
            var patientIds = visits.Select(v => v.PatientId).Distinct().ToList();

            // Deleted patients are left out, so their visits come back with a null name.
            var patients = await _context.PatientMasterData
                .Where(p => patientIds.Contains(p.PatientId) && !p.IsDeleted)
                .ToDictionaryAsync(p => p.PatientId, p => p.Name);

            var cards = await _context.PatientNfcCardMapping
                .Where(m => patientIds.Contains(m.PatientId))
                .ToListAsync();
            // ToDictionary throws if a patient has more than one card mapping row.
            var cardMap = cards.ToDictionary(m => m.PatientId, m => m.Uid);

            // Visit order from the query is kept, and a missing patient or card yields null
            // through GetValueOrDefault.
            return visits.Select(v => (
                Visit: v,
                PatientName: patients.GetValueOrDefault(v.PatientId),
                CardUid: cardMap.GetValueOrDefault(v.PatientId)
            )).ToList();
        }

        /// <summary>
        /// Returns a paginated list of active visits enriched with patient name and NFC card UID.
        /// </summary>
        /// <param name="pageNumber">Current page number.</param>
        /// <param name="pageSize">Records per page.</param>
        /// <param name="patientId">Optional patient ID to filter visits for a specific patient.</param>
        /// <param name="fromDate">Optional first visit date, inclusive.</param>
        /// <param name="toDate">Optional last visit date, inclusive.</param>
        /// <returns>Paginated <see cref="DTOPagedResult"/>.</returns>
        public async Task<DTOPagedResult> GetVisitsPagedAsync(
            int pageNumber,
            int pageSize,
            int? patientId = null,
            DateOnly? fromDate = null,
            DateOnly? toDate = null)
        {
            // AsNoTracking fits here because the rows are only read and projected to DTOs.
            var query = _context.PatientVisit
                .AsNoTracking()
                .Where(v => !v.IsDeleted);

            if (patientId.HasValue)
            {
                query = query.Where(v => v.PatientId == patientId.Value);
            }
            if (fromDate.HasValue)
            {
                query = query.Where(v => v.VisitDate >= fromDate.Value);
            }
            if (toDate.HasValue)
            {
                query = query.Where(v => v.VisitDate <= toDate.Value);
            }

            // The count is taken before paging, with the same filters, so TotalCount covers every
            // matching visit and not just this page.
            var totalCount = await query.CountAsync();

            var items = await query
                .OrderByDescending(v => v.VisitDate)
                .ThenByDescending(v => v.VisitTime.ToString())
                .ThenByDescending(v => v.Id)
                .Skip((pageNumber - 1) * pageSize)
                .Take(pageSize)
                .Select(v => new DTOPatientVisit
                {
                    Id             = v.Id,
                    PatientId      = v.PatientId,
                    VisitDate      = v.VisitDate,
                    VisitTime      = v.VisitTime,
                    PatientName    = v.Patient.Name,
                    CardUid        = _context.PatientNfcCardMapping.Where(m => m.PatientId == v.PatientId).Select(m => m.Uid).FirstOrDefault(),
                    TotalAmount    = v.TotalAmount,
                    ReceivedAmount = v.ReceivedAmount,
                    Balance        = v.Balance,
                    HasTreatment   = v.Treatments.Any()
                })
                .ToListAsync();

            return new DTOPagedResult
            {
                PatientVisit  = items,
                TotalCount = totalCount,
                PageNumber = pageNumber,
                PageSize   = pageSize
            };
        }

        /// <summary>
        /// Returns the <see cref="PatientVisit"/> matching the given visit Id.
        /// </summary>
        /// <param name="visitId">Unique visit Id.</param>
        /// <returns>The <see cref="PatientVisit"/> entity, or <c>null</c> if not found.</returns>
        public async Task<PatientVisit?> GetVisitByIdAsync(int visitId)
        {
            // Unlike the list queries, this returns a visit even if it is marked deleted.
            return await _context.PatientVisit
                .FirstOrDefaultAsync(v => v.Id == visitId);
        }

        /// <summary>
        /// Returns whether a visit with the given Id exists.
        /// </summary>
        /// <param name="visitId">Unique visit Id.</param>
        /// <returns><c>true</c> if a visit with the given Id exists; otherwise <c>false</c>.</returns>
        public async Task<bool> ExistsAsync(int visitId)
        {
            // Soft-deleted visits still count as existing.
            return await _context.PatientVisit
                .AnyAsync(v => v.Id == visitId);
        }

        /// <summary>
        /// Marks a <see cref="PatientVisit"/> as deleted by its Id.
        /// </summary>
        /// <param name="visitId">Unique visit Id.</param>
        /// <returns><c>true</c> if the visit was found and marked deleted; otherwise <c>false</c>.</returns>
        public async Task<bool> DeleteVisitByIdAsync(int visitId)
        {
            var visit = await _context.PatientVisit.FindAsync(visitId);
            if (visit == null) return false;

            // This is a soft delete. The row and its treatments stay in place, and only queries
            // that filter on IsDeleted hide it.
            visit.IsDeleted = true;
            await _context.SaveChangesAsync();
            return true;
        }
    }
}
