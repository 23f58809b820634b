/*
 * Creates, updates and reads the treatment master row for a patient's course of treatment through
 * the shared EF Core context, and links each master to visit treatment rows by their
 * PatientTreatmentId. Creating a master takes the patient and the start date from a visit and
 * builds a label from the patient name, the treatment name and the current local time. Updating
 * rebuilds that label, can close the course, and copies the paid and balance figures from the
 * visit of the newest linked visit treatment. The read methods list open masters, prefill a form
 * from the newest linked visit treatment, or build a grid with an image flag for each master.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure.Repositories;

/// <summary>
/// Repository for the PatientTreatmentMaster table.
/// PatientId comes from patientVisit.PatientId; Id is the master id used for drill-in.
/// </summary>
public class PatientTreatmentMasterRepository : IPatientTreatmentMasterRepository
{
    private readonly AppDbContext _context;

    public PatientTreatmentMasterRepository(AppDbContext context)
    {
        _context = context;
    }

    public async Task<List<PatientTreatmentMasterItemDto>> GetOpenByPatientIdAsync(int patientId)
    {
        // A null CloseTreatment counts as open, the same as false, so masters that were never
        // flagged still appear in the list.
        return await _context.PatientTreatmentMaster
            .AsNoTracking()
            .Where(p => p.PatientId == patientId && (p.CloseTreatment == null || p.CloseTreatment == false))
            .Select(p => new PatientTreatmentMasterItemDto { Id = p.Id, Label = p.Label })
            .ToListAsync();
    }

    public async Task<int> CreateForVisitTreatmentAsync(int patientVisitId, int treatmentId, bool closeTreatment, int? totalAmount = null, int? receivedAmount = null)
    {
        var visit = await _context.PatientVisit
            .AsNoTracking()
            .Include(v => v.Patient)
            .FirstOrDefaultAsync(v => v.Id == patientVisitId);
        // This one check covers both a missing visit and a visit with no PatientId, and either
        // case throws before anything is written.
        if (visit?.PatientId == null)
            throw new ArgumentException($"Patient visit with Id {patientVisitId} not found or has no PatientId.", nameof(patientVisitId));

        var treatment = await _context.TreatmentMasterData
            .AsNoTracking()
            .FirstOrDefaultAsync(t => t.Id == treatmentId);
        // A missing treatment row does not stop creation, because the label falls back to
        // "Patient" or "Treatment" in place of an absent name.
        var patientName = visit.Patient?.Name?.Trim() ?? "Patient";
        var treatmentName = treatment?.TreatmentName?.Trim() ?? "Treatment";
        var now = DateTime.Now;
        // Invariant culture keeps the month abbreviation and the AM/PM marker in English whatever
        // the server culture is; the label reads as name-treatment- followed by the timestamp.
        var label = $"{patientName}-{treatmentName}-{now.ToString("ddMMMyyyy h:mmtt", System.Globalization.CultureInfo.InvariantCulture)}";

        // Missing amounts count as zero, so total 5000 with received 2000 gives BalanceDue 3000,
        // and no amounts at all give 0.
        var total = totalAmount ?? 0;
        var received = receivedAmount ?? 0;
        var master = new PatientTreatmentMaster
        {
            PatientId = visit.PatientId,
            TreatmentId = treatmentId,
            Label = label,
            CloseTreatment = closeTreatment,
            StartDate = visit.VisitDate,
            EndDate = closeTreatment ? DateOnly.FromDateTime(DateTime.Now) : null,
            TotalAmountOfTreatment = total,
            AmountPaidByPatient = received,
            BalanceDue = total - received
        };
        _context.PatientTreatmentMaster.Add(master);
        await _context.SaveChangesAsync();
        // EF Core fills in the generated Id during SaveChangesAsync, so it can only be read after
        // the save.
        return master.Id;
    }

    public async Task UpdateLabelAndCloseTreatmentAsync(int id, bool closeTreatment)
    {
        // The query is tracked, unlike the reads, so the edits below are written by the
        // SaveChangesAsync at the end.
        var master = await _context.PatientTreatmentMaster
            .Include(p => p.Patient)
            .Include(p => p.Treatment)
            .FirstOrDefaultAsync(p => p.Id == id);
        // An unknown id returns quietly with no exception and no save.
        if (master == null) return;

        var patientName = master.Patient?.Name?.Trim() ?? "Patient";
        var treatmentName = master.Treatment?.TreatmentName?.Trim() ?? "Treatment";
        var now = DateTime.Now;
        master.Label = $"{patientName}-{treatmentName}-{now.ToString("ddMMMyyyy h:mmtt", System.Globalization.CultureInfo.InvariantCulture)}";
        master.CloseTreatment = closeTreatment;
        // Passing false reopens the flag but keeps any EndDate already stored.
        if (closeTreatment)
            master.EndDate = DateOnly.FromDateTime(DateTime.Now);

        // The newest linked row is the one with the highest Id, not the latest date.
        var latestTreatment = await _context.PatientVisitTreatment
            .AsNoTracking()
            .Where(x => x.PatientTreatmentId == id)
            .OrderByDescending(x => x.Id)
            .FirstOrDefaultAsync();
        if (latestTreatment != null)
        {
            var latestVisit = await _context.PatientVisit.FindAsync(latestTreatment.PatientVisitId);
            if (latestVisit != null)
            {
                // Only the paid amount and the balance are refreshed from that visit;
                // TotalAmountOfTreatment keeps its stored value.
                master.AmountPaidByPatient = latestVisit.ReceivedAmount;
                master.BalanceDue = latestVisit.Balance;
            }
        }

        await _context.SaveChangesAsync();
    }

    public async Task<PatientTreatmentResponseDto?> GetPrefillDataByMasterIdAsync(int masterId)
    {
        var latestTreatment = await _context.PatientVisitTreatment
            .AsNoTracking()
            .Where(x => x.PatientTreatmentId == masterId)
            .OrderByDescending(x => x.Id)
            .FirstOrDefaultAsync();

        // A master with no linked visit treatment gives null, so there is nothing to prefill.
        if (latestTreatment == null) return null;

        // If the visit row is missing, the three Visit amount fields come back null.
        var visit = await _context.PatientVisit.AsNoTracking().FirstOrDefaultAsync(v => v.Id == latestTreatment.PatientVisitId);

        // The file name fields are fixed display captions, set only when the matching map value is
        // non-empty.
        return new PatientTreatmentResponseDto
        {
            Id = latestTreatment.Id,
            PatientVisitId = latestTreatment.PatientVisitId,
            DoctorComment = latestTreatment.DoctorComment,
            PatientFeedback = latestTreatment.PatientFeedback,
            Allergies = latestTreatment.Allergies,
            MapXray = latestTreatment.MapXray,
            MapPrescription = latestTreatment.MapPrescription,
            XrayFileName = string.IsNullOrEmpty(latestTreatment.MapXray) ? null : "X-Ray image",
            PrescriptionFileName = string.IsNullOrEmpty(latestTreatment.MapPrescription) ? null : "Prescription image",
            Treatments = latestTreatment.Treatments,
            VisitTotalAmount = visit?.TotalAmount,
            VisitReceivedAmount = visit?.ReceivedAmount,
            VisitBalance = visit?.Balance,
        };
    }

    public async Task<List<PatientTreatmentMasterGridDto>> GetAllByPatientIdAsync(int patientId)
    {
        // Masters come newest first, ordered by descending Id.
        var masters = await _context.PatientTreatmentMaster
            .AsNoTracking()
            .Include(m => m.Treatment)
            .Where(m => m.PatientId == patientId)
            .OrderByDescending(m => m.Id)
            .ToListAsync();

        var masterIds = masters.Select(m => m.Id).ToList();
        // One grouped query finds image presence for every master at once; masters with no visit
        // treatments have no dictionary entry.
        var hasImageByMasterId = await _context.PatientVisitTreatment
            .AsNoTracking()
            .Where(vt => vt.PatientTreatmentId != null && masterIds.Contains(vt.PatientTreatmentId.Value))
            .GroupBy(vt => vt.PatientTreatmentId!.Value)
            .Select(g => new { MasterId = g.Key, HasImage = g.Any(vt => !string.IsNullOrEmpty(vt.MapXray) || !string.IsNullOrEmpty(vt.MapPrescription)) })
            .ToDictionaryAsync(x => x.MasterId, x => x.HasImage);

        // A zero balance with a known total shows the total as paid, so total 5000 with balance 0
        // and a stored payment of 4000 displays 5000.
        return masters.Select(m => new PatientTreatmentMasterGridDto
        {
            Id = m.Id,
            PatientId = m.PatientId,
            TreatmentId = m.TreatmentId,
            TreatmentName = m.Treatment?.TreatmentName,
            StartDate = m.StartDate,
            EndDate = m.EndDate,
            TotalAmountOfTreatment = m.TotalAmountOfTreatment,
            AmountPaidByPatient = m.BalanceDue == 0 && m.TotalAmountOfTreatment != null ? m.TotalAmountOfTreatment : m.AmountPaidByPatient,
            BalanceDue = m.BalanceDue,
            Label = m.Label,
            CloseTreatment = m.CloseTreatment,
            TreatmentHasImage = hasImageByMasterId.TryGetValue(m.Id, out var has) && has
        }).ToList();
    }
}
