/*
 * Entity Framework Core context that exposes each entity as a set, and repositories query and save
 * through it. Tables take their names from the set property names. The exceptions are the two
 * entities renamed in OnModelCreating.
 */
using AttendanceManagement.Domain.Entities;
using AttendanceManagement.Loggers.Models;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Infrastructure
{
    /// <summary>
    /// EF Core context over the SQLite database; one set per table that the migration creates.
    /// </summary>
    public class AppDbContext : DbContext
    {
        public AppDbContext(DbContextOptions<AppDbContext> options) : base(options)
        {
        }

        public DbSet<Department> Department { get; set; }
        public DbSet<EmployeeAttendance> EmployeeAttendance { get; set; }
        public DbSet<ErrorLog> Logger { get; set; }
        public DbSet<NfcCardMapping> NfcCardMapping { get; set; }
        public DbSet<PatientNfcCardMapping> PatientNfcCardMapping { get; set; }
        public DbSet<PatientVisitTreatment> PatientVisitTreatment { get; set; }
        public DbSet<User> User { get; set; }
        public DbSet<EmployeeMasterData> EmployeeMasterData { get; set; }
        public DbSet<PatientTreatmentMaster> PatientTreatmentMaster { get; set; }
        public DbSet<PatientVisit> PatientVisit { get; set; }
        public DbSet<Role> Role { get; set; }
        public DbSet<TreatmentMasterData> TreatmentMasterData { get; set; }
        public DbSet<PatientMasterData> PatientMasterData { get; set; }

        /// <summary>
        /// Only the patient card mapping and visit entities get explicit table names, starting with
        /// a lower-case letter. Every other entity keeps the name of its DbSet property, such as
        /// "User".
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<PatientNfcCardMapping>().ToTable("patientNfcCardMapping");
            modelBuilder.Entity<PatientVisit>().ToTable("patientVisit");
        }
    }
}
