using AttendanceManagement.Application.DTOs;
using AttendanceManagement.Application.Interfaces.Repositories;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure.Repositories
{
    public class TreatmentMasterDataRepository : ITreatmentMasterDataRepository
    {
        private readonly AppDbContext _context;
        private readonly IMapper _mapper;

        /// <summary>
        /// Initializes treatment master data access with the application database context and mapper.
        /// </summary>
        public TreatmentMasterDataRepository(AppDbContext context, IMapper mapper)
        {
            _context = context;
            _mapper = mapper;
        }

        /// <summary>
        /// Returns all treatment master data records mapped to DTOs.
        /// </summary>
        /// <returns>A collection of <see cref="TreatmentMasterDataDto"/> items.</returns>
        public async Task<List<TreatmentMasterDataDto>> GetAllAsync()
        {
            // ProjectTo turns the mapping into the SQL select, so only the DTO's columns are read
            // and no entities are tracked.
            return await _context.TreatmentMasterData
                .ProjectTo<TreatmentMasterDataDto>(_mapper.ConfigurationProvider)
                .ToListAsync();
        }
    }
}
