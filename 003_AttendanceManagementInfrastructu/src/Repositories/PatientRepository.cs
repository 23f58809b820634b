/*
 * Reads and writes patient master records through AppDbContext with soft deletion. IsDeleted hides
 * a patient from the list, paged and by-id reads, and DeletePatientAsync and RevokePatientAsync
 * only flip that flag. New patients get a generated Guid and an age derived from their date of
 * birth by CalculateAgeFromDob. Paged reads run untracked, with filtering, counting and paging
 * done in the database query.
 */
using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure.Repositories
{
    public class PatientRepository : IPatientRepository
    {
        private readonly AppDbContext _context;
        public PatientRepository(AppDbContext context)
        {
            _context = context;
        }

        public async Task<PatientMasterData> AddPatientAsync(PatientMasterDataDTO patientDto)
        {
            // Age is computed once at insert time and stored; without a DOB it is 0.
            var patient = new PatientMasterData
            {
                Name = patientDto.Name,
                Address = patientDto.Address,
                PhoneNumber1 = patientDto.PhoneNumber1,
                PhoneNumber2 = patientDto.PhoneNumber2,
                Age = patientDto.DOB.HasValue ? CalculateAgeFromDob(patientDto.DOB.Value) : 0,
                DOB = patientDto.DOB,
                Gender = patientDto.Gender,
                Email = patientDto.Email,
                IsDeleted = false,
                UId = Guid.NewGuid()
            };

            await _context.PatientMasterData.AddAsync(patient);
            await _context.SaveChangesAsync();
            return patient;
        }
        public async Task<List<PatientMasterData>> GetAllPatientsAsync()
        {
            return await _context.PatientMasterData
                .Where(p => !p.IsDeleted)
                .ToListAsync();
        }

        /// <summary>Uses AsNoTracking + pagination at database level.</summary>
        public async Task<(List<PatientMasterData> Patients, int TotalCount)> GetPatientsPagedAsync(int pageNumber, int pageSize, string? search, bool showDeleted = false)
        {
            // showDeleted switches the set instead of widening it: true returns only deleted
            // patients, false only active ones.
            var query = _context.PatientMasterData.AsNoTracking()
                .Where(p => showDeleted ? p.IsDeleted : !p.IsDeleted);

            if (!string.IsNullOrWhiteSpace(search))
            {
                var searchText = search.Trim();
                // Matches the id as text, the name case-insensitively via ToLower, and
                // PhoneNumber1 by plain substring. PhoneNumber2 and other fields are not searched.
                query = query.Where(p =>
                    p.PatientId.ToString().Contains(searchText) ||
                    (p.Name != null && p.Name.ToLower().Contains(searchText.ToLower())) ||
                    (p.PhoneNumber1 != null && p.PhoneNumber1.Contains(searchText)));
            }

            // Counted after filtering but before paging, so TotalCount covers all matches.
            // pageNumber is 1-based: page 3 with size 20 skips 40 rows and takes 20, newest ids
            // first.
            var totalCount = await query.CountAsync();
            var items = await query
                .OrderByDescending(p => p.PatientId)
                .Skip((pageNumber - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync();
            return (items, totalCount);
        }
        /// <summary>
        /// Returns null both for unknown ids and for soft-deleted patients.
        /// </summary>
        public async Task<PatientMasterData> GetPatientByIdAsync(int patientId)
        {
            return await _context.PatientMasterData
                .FirstOrDefaultAsync(p => p.PatientId == patientId && !p.IsDeleted);
        }

        public async Task UpdatePatientAsync(PatientMasterData patient)
        {
            // Update marks the whole entity as modified, so every column is written from the
            // passed object.
            _context.PatientMasterData.Update(patient);
            await _context.SaveChangesAsync();
        }

        public async Task<bool> DeletePatientAsync(int id)
        {
            // FindAsync does not filter on IsDeleted, so deleting an already deleted patient still
            // returns true. False only means the id does not exist.
            var patient = await _context.PatientMasterData.FindAsync(id);
            if (patient == null)
                return false;

            patient.IsDeleted = true;
            await _context.SaveChangesAsync();
            return true;
        }

        public async Task<bool> RevokePatientAsync(int id)
        {
            // Undoes the soft delete and follows the same lookup rules as DeletePatientAsync.
            var patient = await _context.PatientMasterData.FindAsync(id);
            if (patient == null)
                return false;

            patient.IsDeleted = false;
            await _context.SaveChangesAsync();
            return true;
        }

        private static int CalculateAgeFromDob(DateOnly dob)
        {
            var today = DateOnly.FromDateTime(DateTime.Today);
            var age = today.Year - dob.Year;
            // Takes off a year when this year's birthday is still ahead. Take someone born in
            // December, checked in June, with a year difference of 30. The birth date is after
            // today minus 30 years, so age becomes 29.
            if (dob > today.AddYears(-age))
                age--;
            return age;
        }
    }
}
