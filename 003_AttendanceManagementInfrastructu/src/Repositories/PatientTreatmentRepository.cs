/*
 * Stores and reads treatment records attached to patient visits, copying fields by hand between
 * the response DTO and the PatientVisitTreatment entity. AddAsync and UpdateAsync first save the
 * treatment. When the DTO carries a total or received amount, they then load the parent visit,
 * apply the amounts and recompute its balance in a second save. The two read methods build the DTO
 * from the entity and add a fixed display label for each image path that is present.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure.Repositories
{
    /// <summary>
    /// Handles persistence operations for <see cref="PatientVisitTreatment"/>.
    /// </summary>
    public class PatientTreatmentRepository : IPatientTreatmentRepository
    {
        /// <summary>
        /// Database context injected via constructor.
        /// </summary>
        private readonly AppDbContext _context;

        /// <summary>
        /// Initializes a new instance of <see cref="PatientTreatmentRepository"/>.
        /// </summary>
        /// <param name="context">EF Core database context.</param>
        public PatientTreatmentRepository(AppDbContext context)
        {
            _context = context;
        }

        /// <inheritdoc />
        public async Task<PatientVisitTreatment> AddAsync(PatientTreatmentResponseDto dto)
        {
            // Id is not copied from the DTO, so any incoming Id is ignored on insert;
            // PatientTreatmentId is copied exactly as given.
            var treatment = new PatientVisitTreatment
            {
                PatientVisitId    = dto.PatientVisitId,
                PatientTreatmentId = dto.PatientTreatmentId,
                DoctorComment     = dto.DoctorComment,
                PatientFeedback   = dto.PatientFeedback,
                Allergies         = dto.Allergies,
                MapXray           = dto.MapXray,
                MapPrescription   = dto.MapPrescription,
                Treatments        = dto.Treatments
            };
            _context.PatientVisitTreatment.Add(treatment);
            // The treatment is saved before the visit is touched, so it stays stored even if the
            // visit lookup below finds nothing or the second save fails.
            await _context.SaveChangesAsync();

            // Update visit financial fields if provided
            if (dto.TotalAmount.HasValue || dto.ReceivedAmount.HasValue)
            {
                // The visit is looked up by the DTO's PatientVisitId; if no visit has that id, the
                // amounts are dropped silently and the method still returns the saved treatment.
                var visit = await _context.PatientVisit.FindAsync(dto.PatientVisitId);
                if (visit != null)
                {
                    if (dto.TotalAmount.HasValue)    visit.TotalAmount    = dto.TotalAmount.Value;
                    if (dto.ReceivedAmount.HasValue) visit.ReceivedAmount  = dto.ReceivedAmount.Value;
                    // Balance is recomputed from both stored amounts, so an amount the DTO left
                    // null keeps its current value in the sum: a stored total of 500 with
                    // ReceivedAmount 200 supplied gives Balance 300.
                    visit.Balance = visit.TotalAmount - visit.ReceivedAmount;
                    await _context.SaveChangesAsync();
                }
            }

            return treatment;
        }

        /// <inheritdoc />
        public async Task<List<PatientTreatmentResponseDto>> GetAllAsync()
        {
            // Projecting inside the query means the entity is not loaded or tracked;
            // PatientTreatmentId and the amount fields are not set and keep their DTO defaults.
            return await _context.PatientVisitTreatment
                .Select(t => new PatientTreatmentResponseDto
                {
                    Id               = t.Id,
                    PatientVisitId   = t.PatientVisitId,
                    DoctorComment    = t.DoctorComment,
                    PatientFeedback  = t.PatientFeedback,
                    Allergies        = t.Allergies,
                    MapXray          = t.MapXray,
                    MapPrescription  = t.MapPrescription,
                    // Provide a display-friendly filename for the UI
                    XrayFileName         = !string.IsNullOrEmpty(t.MapXray)
                                            ? "X-Ray image"
                                            : null,
                    PrescriptionFileName = !string.IsNullOrEmpty(t.MapPrescription)
                                            ? "Prescription image"
                                            : null,
                    Treatments       = t.Treatments
                })
                .ToListAsync();
        }

        /// <inheritdoc />
        public async Task<PatientTreatmentResponseDto?> GetByIdAsync(int id)
        {
            // FindAsync returns the tracked entity if the context already holds one with this key,
            // otherwise it queries the database; a missing row gives null.
            var entity = await _context.PatientVisitTreatment.FindAsync(id);
            if (entity == null) return null;

            // Mirrors the projection in GetAllAsync, including the fixed image labels, so a change
            // to one mapping needs the same change here.
            return new PatientTreatmentResponseDto
            {
                Id               = entity.Id,
                PatientVisitId   = entity.PatientVisitId,
                DoctorComment    = entity.DoctorComment,
                PatientFeedback  = entity.PatientFeedback,
                Allergies        = entity.Allergies,
                MapXray          = entity.MapXray,
                MapPrescription  = entity.MapPrescription,
                XrayFileName         = !string.IsNullOrEmpty(entity.MapXray)
                                        ? "X-Ray image" : null,
                PrescriptionFileName = !string.IsNullOrEmpty(entity.MapPrescription)
                                        ? "Prescription image" : null,
                Treatments       = entity.Treatments
            };
        }

        /// <inheritdoc />
        public async Task<bool> UpdateAsync(int id, PatientTreatmentResponseDto dto)
        {
            var entity = await _context.PatientVisitTreatment.FindAsync(id);
            if (entity == null) return false;

            // Every field is overwritten from the DTO, so a null comment, allergy note or image
            // path in the DTO clears the stored value.
            entity.PatientVisitId    = dto.PatientVisitId;
            entity.DoctorComment     = dto.DoctorComment;
            entity.PatientFeedback   = dto.PatientFeedback;
            entity.Allergies         = dto.Allergies;
            entity.MapXray           = dto.MapXray;
            entity.MapPrescription   = dto.MapPrescription;
            entity.Treatments        = dto.Treatments;
            // Only PatientTreatmentId keeps its stored value when the DTO sends null.
            entity.PatientTreatmentId = dto.PatientTreatmentId ?? entity.PatientTreatmentId;

            await _context.SaveChangesAsync();

            // Update visit financials if supplied
            if (dto.TotalAmount.HasValue || dto.ReceivedAmount.HasValue)
            {
                // Uses the PatientVisitId just written from the DTO, so if the treatment was moved
                // to another visit, the amounts go to the new visit and not the old one.
                var visit = await _context.PatientVisit.FindAsync(dto.PatientVisitId);
                if (visit != null)
                {
                    if (dto.TotalAmount.HasValue)    visit.TotalAmount   = dto.TotalAmount.Value;
                    if (dto.ReceivedAmount.HasValue) visit.ReceivedAmount = dto.ReceivedAmount.Value;
                    visit.Balance = visit.TotalAmount - visit.ReceivedAmount;
                    await _context.SaveChangesAsync();
                }
            }

            // Returns true once the treatment is saved, whether or not a visit was found for the
            // amounts.
            return true;
        }
    }
}
