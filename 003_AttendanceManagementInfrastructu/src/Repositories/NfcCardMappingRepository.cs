/*
 * Links NFC card uids to employees through the EF Core context. Cards can be found by uid or by
 * employee, and a batch lookup gives one uid per employee. AddOrUpdateAsync keys on the uid: a new
 * uid is inserted with both timestamps set, while a known uid is moved to the given employee.
 */
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure.Repositories;

public class NfcCardMappingRepository : INfcCardMappingRepository
{
    private readonly AppDbContext _context;

    public NfcCardMappingRepository(AppDbContext context)
    {
        _context = context;
    }

    public async Task<NfcCardMapping?> GetByUidAsync(string uid)
    {
        return await _context.NfcCardMapping.FirstOrDefaultAsync(m => m.Uid == uid);
    }

    public async Task<NfcCardMapping?> GetByEmpIdAsync(int empId)
    {
        // An employee may hold several cards; this returns an arbitrary one, as no order is
        // applied.
        return await _context.NfcCardMapping.FirstOrDefaultAsync(m => m.EmpId == empId);
    }

    public async Task<Dictionary<int, string>> GetCardUidsByEmpIdsAsync(IReadOnlyList<int> empIds)
    {
        // A null or empty list returns an empty map without querying.
        if (empIds == null || empIds.Count == 0)
            return new Dictionary<int, string>();
        var list = await _context.NfcCardMapping
            .Where(m => empIds.Contains(m.EmpId))
            .Select(m => new { m.EmpId, m.Uid, m.UpdatedDate })
            .ToListAsync();
        // An employee with several cards gets the most recently mapped one.
        return list.GroupBy(m => m.EmpId).ToDictionary(g => g.Key, g => g.MaxBy(m => m.UpdatedDate)!.Uid);
    }

    public async Task<NfcCardMapping> AddOrUpdateAsync(NfcCardMapping mapping)
    {
        // FindAsync on the uid means the uid is the mapping's primary key.
        var existing = await _context.NfcCardMapping.FindAsync(mapping.Uid);
        var now = DateTime.UtcNow;
        if (existing == null)
        {
            mapping.CreatedDate = now;
            mapping.UpdatedDate = now;
            await _context.NfcCardMapping.AddAsync(mapping);
        }
        else
        {
            existing.EmpId = mapping.EmpId;
            existing.UpdatedDate = now;
        }
        await _context.SaveChangesAsync();
        // For a known uid the tracked existing row is returned, keeping its CreatedDate; fields on
        // the passed mapping other than EmpId are ignored.
        return existing ?? mapping;
    }
}
