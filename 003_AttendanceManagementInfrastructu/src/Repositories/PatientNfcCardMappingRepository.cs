/*
 * Stores and looks up links between NFC card UIDs and patient ids through the shared AppDbContext,
 * keeping each patient to a single card. Two lookups find a mapping by card or by patient, and
 * both write paths use the patient lookup to drop the patient's other card before adding or
 * reassigning one. AddOrUpdateAsync commits everything in one SaveChangesAsync, while
 * UpsertMappingForPatientAsync trims the UID and saves after each step. A batch lookup returns the
 * card UID for each patient in a list.
 */
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure.Repositories
{
    public class PatientNfcCardMappingRepository : IPatientNfcCardMappingRepository
    {
        private readonly AppDbContext _context;

        public PatientNfcCardMappingRepository(AppDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Matches the UID exactly as given, without trimming, and returns null when no card
        /// matches.
        /// </summary>
        public async Task<PatientNfcCardMapping> GetByUidAsync(string uid)
        {
            return await _context.PatientNfcCardMapping.FirstOrDefaultAsync(m => m.Uid == uid);
        }

        /// <summary>
        /// Returns the first mapping for the patient or null; the write methods expect at most one
        /// to exist.
        /// </summary>
        public async Task<PatientNfcCardMapping> GetByPatientIdAsync(int patientId)
        {
            return await _context.PatientNfcCardMapping
                .FirstOrDefaultAsync(m => m.PatientId == patientId);
        }

        public async Task<PatientNfcCardMapping> AddOrUpdateAsync(PatientNfcCardMapping mapping)
        {
            // FindAsync looks up by primary key, so Uid is the key here; it can return an entity
            // this context already tracks without querying.
            var existing = await _context.PatientNfcCardMapping
                .FindAsync(mapping.Uid);

            var now = DateTime.UtcNow;

            // A patient keeps one card: any other card of this patient is unmapped first.
            var existingByPatient = await GetByPatientIdAsync(mapping.PatientId);
            // The removal and the add or update below are committed together by the single
            // SaveChangesAsync at the end.
            if (existingByPatient != null && existingByPatient.Uid != mapping.Uid)
                _context.PatientNfcCardMapping.Remove(existingByPatient);

            if (existing == null)
            {
                mapping.CreatedDate = now;
                mapping.UpdatedDate = now;
                await _context.PatientNfcCardMapping.AddAsync(mapping);
            }
            else
            {
                // The card already exists, so it is moved to this patient and CreatedDate is left
                // as it was.
                existing.PatientId = mapping.PatientId;
                existing.UpdatedDate = now;
            }

            await _context.SaveChangesAsync();
            // Returns the tracked row when the card existed, otherwise the new instance that was
            // passed in.
            return existing ?? mapping;
        }

        /// <summary>
        /// One mapping per patient, one patient per card.
        /// Replaces any existing card for this patient and reassigns this card if already mapped (from another patient).
        /// </summary>
        public async Task<PatientNfcCardMapping> UpsertMappingForPatientAsync(string cardUid, int patientId)
        {
            // Trimming makes " B " and "B" resolve to the same card row.
            var cardUidTrimmed = cardUid.Trim();
            var now = DateTime.UtcNow;

            var existingByPatient = await GetByPatientIdAsync(patientId);
            var existingByCard = await GetByUidAsync(cardUidTrimmed);

            // Patient already has the same card
            if (existingByPatient != null && existingByPatient.Uid == cardUidTrimmed)
            {
                existingByPatient.UpdatedDate = now;
                await _context.SaveChangesAsync();
                return existingByPatient;
            }

            // Patient has a different card - remove that mapping first
            if (existingByPatient != null)
            {
                _context.PatientNfcCardMapping.Remove(existingByPatient);
                // Saved before the reassignment. By this point existingByCard, if any, belongs to
                // another patient, because the same-card case has already returned. Example:
                // patient 5 holds card A and card B belongs to patient 7. Calling with B and 5
                // deletes A, then moves B to 5, leaving patient 7 with no card.
                await _context.SaveChangesAsync();
            }

            // Card is used by another patient - reassign to this patient
            if (existingByCard != null)
            {
                existingByCard.PatientId = patientId;
                existingByCard.UpdatedDate = now;
                await _context.SaveChangesAsync();
                return existingByCard;
            }

            // New mapping
            var mapping = new PatientNfcCardMapping
            {
                Uid = cardUidTrimmed,
                PatientId = patientId,
                CreatedDate = now,
                UpdatedDate = now
            };
            await _context.PatientNfcCardMapping.AddAsync(mapping);
            await _context.SaveChangesAsync();
            return mapping;
        }

        public async Task<Dictionary<int, string>> GetCardUidsByPatientIdsAsync(IReadOnlyList<int> patientIds)
        {
            if (patientIds == null || patientIds.Count == 0)
                return new Dictionary<int, string>();

            var list = await _context.PatientNfcCardMapping
                .Where(m => patientIds.Contains(m.PatientId))
                .Select(m => new { m.PatientId, m.Uid })
                .ToListAsync();

            // Gives one entry per patient. A patient with two mappings would make ToDictionary
            // throw, and patients without a card are simply absent.
            return list.ToDictionary(x => x.PatientId, x => x.Uid);
        }
    }
}
