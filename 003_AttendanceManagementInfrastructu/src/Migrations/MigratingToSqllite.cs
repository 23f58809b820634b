using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace AttendanceManagement.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class MigratingToSqllite : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Nothing is added back here, so any rows in these tables are lost on rollback.
            migrationBuilder.DropTable(
                name: "Department");

            migrationBuilder.DropTable(
                name: "EmployeeAttendance");

            migrationBuilder.DropTable(
                name: "Logger");

            migrationBuilder.DropTable(
                name: "NfcCardMapping");

            // Names must match the created tables exactly, including the lowercase first letter of
            // patientNfcCardMapping and patientVisit.
            migrationBuilder.DropTable(
                name: "patientNfcCardMapping");

            migrationBuilder.DropTable(
                name: "PatientVisitTreatment");

            migrationBuilder.DropTable(
                name: "User");

            // Tables from here on are dropped only after the tables that link to them, so moving
            // one of these drops earlier can fail on a foreign key.
            migrationBuilder.DropTable(
                name: "EmployeeMasterData");

            migrationBuilder.DropTable(
                name: "PatientTreatmentMaster");

            migrationBuilder.DropTable(
                name: "patientVisit");

            migrationBuilder.DropTable(
                name: "Role");

            migrationBuilder.DropTable(
                name: "TreatmentMasterData");

            migrationBuilder.DropTable(
                name: "PatientMasterData");
        }
    }
}
