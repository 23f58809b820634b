/*
 * Builds the whole SQLite schema in one step: Up creates thirteen tables, seven foreign-key
 * indexes and one seed row, and Down drops the same thirteen tables. Up creates every referenced
 * table before any table that points at it, so the foreign keys of EmployeeAttendance,
 * patientVisit, User, PatientTreatmentMaster and PatientVisitTreatment name tables that already
 * exist. Down runs in reverse dependency order, removing each referencing table before the table
 * it points at. Dates, times and Guids are stored as TEXT, and booleans and whole numbers as
 * INTEGER, as the EF Core SQLite provider maps them.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace AttendanceManagement.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class MigratingToSqllite : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Department has no foreign keys in or out in this migration, so its position in Up
            // and Down does not matter. The Autoincrement annotation makes ID an INTEGER PRIMARY
            // KEY AUTOINCREMENT column: SQLite assigns ids that only grow and does not reuse the
            // id of a deleted row.
            migrationBuilder.CreateTable(
                name: "Department",
                columns: table => new
                {
                    ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // An INTEGER PRIMARY KEY is SQLite's rowid alias, so lookups by ID need no
                    // extra index.
                    table.PrimaryKey("PK_Department", x => x.ID);
                });

            // EmployeeMasterData is the principal for EmployeeAttendance, so it must exist before
            // that table is created and be dropped after it. EmpName, PhoneNumber and Email are
            // all nullable, so a row can be inserted with nothing but the generated EmpId.
            migrationBuilder.CreateTable(
                name: "EmployeeMasterData",
                columns: table => new
                {
                    EmpId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EmpName = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneNumber = table.Column<string>(type: "TEXT", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EmployeeMasterData", x => x.EmpId);
                });

            // Logger has no relations, and every column besides Id is nullable, so partial log
            // entries are accepted. TraceId is a Guid stored as TEXT, and its timestamp column is
            // CreatedAt rather than CreatedDate.
            migrationBuilder.CreateTable(
                name: "Logger",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ControllerName = table.Column<string>(type: "TEXT", nullable: true),
                    ActionMethod = table.Column<string>(type: "TEXT", nullable: true),
                    Exception = table.Column<string>(type: "TEXT", nullable: true),
                    RequestPayload = table.Column<string>(type: "TEXT", nullable: true),
                    StatusCode = table.Column<int>(type: "INTEGER", nullable: true),
                    LogType = table.Column<string>(type: "TEXT", nullable: true),
                    StackTrace = table.Column<string>(type: "TEXT", nullable: true),
                    TraceId = table.Column<Guid>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Logger", x => x.Id);
                });

            // NfcCardMapping is keyed by the card Uid string, which has no autoincrement and must
            // be supplied on insert. Because Uid is the key, one card maps to at most one EmpId
            // and a second row for the same Uid fails, while one EmpId may appear on several
            // cards. No foreign key is declared on EmpId, so the database accepts any integer
            // there and leaves mappings in place when an employee is deleted.
            migrationBuilder.CreateTable(
                name: "NfcCardMapping",
                columns: table => new
                {
                    Uid = table.Column<string>(type: "TEXT", nullable: false),
                    EmpId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Uid uses SQLite's default BINARY collation, so keys that differ only in
                    // letter case are distinct rows.
                    table.PrimaryKey("PK_NfcCardMapping", x => x.Uid);
                });

            // PatientMasterData is the principal for patientVisit and PatientTreatmentMaster. The
            // maxLength values live in the EF model, but SQLite does not enforce lengths on TEXT
            // columns, so a 300-character Name is stored in full. Name, PhoneNumber1, Gender, Age
            // and IsDeleted are NOT NULL and must be supplied. DOB is nullable and separate from
            // Age, and the schema does not keep the two consistent.
            migrationBuilder.CreateTable(
                name: "PatientMasterData",
                columns: table => new
                {
                    PatientId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Address = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    PhoneNumber1 = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    PhoneNumber2 = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Age = table.Column<int>(type: "INTEGER", nullable: false),
                    DOB = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    Gender = table.Column<string>(type: "TEXT", maxLength: 10, nullable: false),
                    Email = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    UId = table.Column<Guid>(type: "TEXT", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PatientMasterData", x => x.PatientId);
                });

            // patientNfcCardMapping has the same shape as NfcCardMapping: the supplied Uid is the
            // key, so each card maps to one PatientId, and PatientId has no foreign key, so any
            // integer is accepted. The two mapping tables are independent, so the same Uid can
            // appear in both at once.
            migrationBuilder.CreateTable(
                name: "patientNfcCardMapping",
                columns: table => new
                {
                    Uid = table.Column<string>(type: "TEXT", nullable: false),
                    PatientId = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_patientNfcCardMapping", x => x.Uid);
                });

            // Role is the principal for User.RoleId, so it is created before User here and dropped
            // after it in Down.
            migrationBuilder.CreateTable(
                name: "Role",
                columns: table => new
                {
                    ID = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Role", x => x.ID);
                });

            // TreatmentMasterData is referenced by PatientTreatmentMaster.TreatmentId.
            // TreatmentName and IsDeleted are NOT NULL with no default, which is why the seed
            // insert at the end of Up supplies both. Cost is a nullable INTEGER, so the seeded row
            // has no cost.
            migrationBuilder.CreateTable(
                name: "TreatmentMasterData",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TreatmentName = table.Column<string>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    Cost = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TreatmentMasterData", x => x.Id);
                });

            // EmployeeAttendance has no unique constraint on EmpId and Date, so several rows for
            // one employee on one day are accepted. PunchInTime is required and PunchOutTime is
            // nullable, so a row can exist with a punch-in time and no punch-out time. Date is a
            // DateOnly and both times are TimeSpans, all stored as TEXT.
            migrationBuilder.CreateTable(
                name: "EmployeeAttendance",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EmpId = table.Column<int>(type: "INTEGER", nullable: false),
                    Date = table.Column<DateOnly>(type: "TEXT", nullable: false),
                    PunchInTime = table.Column<TimeSpan>(type: "TEXT", nullable: false),
                    PunchOutTime = table.Column<TimeSpan>(type: "TEXT", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EmployeeAttendance", x => x.Id);
                    // Cascade: while SQLite foreign-key enforcement is on, deleting an employee
                    // also deletes all of that employee's attendance rows.
                    table.ForeignKey(
                        name: "FK_EmployeeAttendance_EmployeeMasterData_EmpId",
                        column: x => x.EmpId,
                        principalTable: "EmployeeMasterData",
                        principalColumn: "EmpId",
                        onDelete: ReferentialAction.Cascade);
                });

            // patientVisit stores its amounts as NOT NULL whole-number INTEGER columns, and the
            // schema does not relate them. For example, with TotalAmount 1000 and ReceivedAmount
            // 600, Balance holds whatever value was written, 400 or otherwise.
            migrationBuilder.CreateTable(
                name: "patientVisit",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PatientId = table.Column<int>(type: "INTEGER", nullable: false),
                    VisitDate = table.Column<DateOnly>(type: "TEXT", nullable: false),
                    VisitTime = table.Column<TimeSpan>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    TotalAmount = table.Column<int>(type: "INTEGER", nullable: false),
                    ReceivedAmount = table.Column<int>(type: "INTEGER", nullable: false),
                    Balance = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_patientVisit", x => x.Id);
                    // Cascade from PatientMasterData: deleting a patient deletes their visits.
                    // Through the cascade on PatientVisitTreatment below, it also deletes those
                    // visits' treatment rows.
                    table.ForeignKey(
                        name: "FK_patientVisit_PatientMasterData_PatientId",
                        column: x => x.PatientId,
                        principalTable: "PatientMasterData",
                        principalColumn: "PatientId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Username and PasswordHash are NOT NULL. Id is the only unique column, so the schema
            // does not reject two users with the same Username or CardUid. RoleId is nullable, so
            // a user can exist without a role.
            migrationBuilder.CreateTable(
                name: "User",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Username = table.Column<string>(type: "TEXT", nullable: false),
                    PasswordHash = table.Column<string>(type: "TEXT", nullable: false),
                    RoleId = table.Column<int>(type: "INTEGER", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CardUid = table.Column<string>(type: "TEXT", nullable: true),
                    SecurityKeyHashes = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_User", x => x.Id);
                    // No onDelete is given, so the constraint is NO ACTION. While enforcement is
                    // on, deleting a Role that a User still references fails, rather than clearing
                    // RoleId or deleting the users.
                    table.ForeignKey(
                        name: "FK_User_Role_RoleId",
                        column: x => x.RoleId,
                        principalTable: "Role",
                        principalColumn: "ID");
                });

            // Both links in PatientTreatmentMaster, to a patient and to a catalogue treatment, are
            // nullable, so a row may have neither. No constraint ties the amount columns together,
            // so BalanceDue is stored as written rather than derived from TotalAmountOfTreatment
            // minus AmountPaidByPatient. CloseTreatment is a nullable boolean with three states:
            // null, 0 and 1.
            migrationBuilder.CreateTable(
                name: "PatientTreatmentMaster",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PatientId = table.Column<int>(type: "INTEGER", nullable: true),
                    TreatmentId = table.Column<int>(type: "INTEGER", nullable: true),
                    StartDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    EndDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    TotalAmountOfTreatment = table.Column<int>(type: "INTEGER", nullable: true),
                    AmountPaidByPatient = table.Column<int>(type: "INTEGER", nullable: true),
                    BalanceDue = table.Column<int>(type: "INTEGER", nullable: true),
                    Label = table.Column<string>(type: "TEXT", nullable: true),
                    CloseTreatment = table.Column<bool>(type: "INTEGER", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PatientTreatmentMaster", x => x.Id);
                    // NO ACTION here means a patient who still has PatientTreatmentMaster rows
                    // cannot be deleted while enforcement is on. The whole delete fails, even
                    // though the patient's visits would otherwise cascade.
                    table.ForeignKey(
                        name: "FK_PatientTreatmentMaster_PatientMasterData_PatientId",
                        column: x => x.PatientId,
                        principalTable: "PatientMasterData",
                        principalColumn: "PatientId");
                    // In the same way, a TreatmentMasterData row, including the seeded OPD row,
                    // cannot be deleted while any PatientTreatmentMaster row points at it.
                    table.ForeignKey(
                        name: "FK_PatientTreatmentMaster_TreatmentMasterData_TreatmentId",
                        column: x => x.TreatmentId,
                        principalTable: "TreatmentMasterData",
                        principalColumn: "Id");
                });

            // Each PatientVisitTreatment row requires a visit and may optionally point at a
            // PatientTreatmentMaster row. Its note columns and Treatments are free TEXT, and the
            // schema holds no relation from Treatments to TreatmentMasterData.
            migrationBuilder.CreateTable(
                name: "PatientVisitTreatment",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PatientVisitId = table.Column<int>(type: "INTEGER", nullable: false),
                    PatientTreatmentId = table.Column<int>(type: "INTEGER", nullable: true),
                    DoctorComment = table.Column<string>(type: "TEXT", nullable: true),
                    PatientFeedback = table.Column<string>(type: "TEXT", nullable: true),
                    Allergies = table.Column<string>(type: "TEXT", nullable: true),
                    MapXray = table.Column<string>(type: "TEXT", nullable: true),
                    MapPrescription = table.Column<string>(type: "TEXT", nullable: true),
                    Treatments = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PatientVisitTreatment", x => x.Id);
                    // NO ACTION: while enforcement is on, a PatientTreatmentMaster row that any
                    // visit treatment references cannot be deleted, and PatientTreatmentId is not
                    // set to null.
                    table.ForeignKey(
                        name: "FK_PatientVisitTreatment_PatientTreatmentMaster_PatientTreatmentId",
                        column: x => x.PatientTreatmentId,
                        principalTable: "PatientTreatmentMaster",
                        principalColumn: "Id");
                    // Cascade: deleting a visit, including through the patient-level cascade,
                    // deletes its PatientVisitTreatment rows.
                    table.ForeignKey(
                        name: "FK_PatientVisitTreatment_patientVisit_PatientVisitId",
                        column: x => x.PatientVisitId,
                        principalTable: "patientVisit",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SQLite builds no index for foreign-key columns on its own. Each of these non-unique
            // indexes serves lookups by the parent id and also the child-row checks SQLite makes
            // when a parent row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_EmployeeAttendance_EmpId",
                table: "EmployeeAttendance",
                column: "EmpId");

            migrationBuilder.CreateIndex(
                name: "IX_PatientTreatmentMaster_PatientId",
                table: "PatientTreatmentMaster",
                column: "PatientId");

            migrationBuilder.CreateIndex(
                name: "IX_PatientTreatmentMaster_TreatmentId",
                table: "PatientTreatmentMaster",
                column: "TreatmentId");

            migrationBuilder.CreateIndex(
                name: "IX_patientVisit_PatientId",
                table: "patientVisit",
                column: "PatientId");

            // The index is non-unique, so many visit-treatment rows can share one
            // PatientTreatmentId, and rows with a null PatientTreatmentId are allowed.
            migrationBuilder.CreateIndex(
                name: "IX_PatientVisitTreatment_PatientTreatmentId",
                table: "PatientVisitTreatment",
                column: "PatientTreatmentId");

            migrationBuilder.CreateIndex(
                name: "IX_PatientVisitTreatment_PatientVisitId",
                table: "PatientVisitTreatment",
                column: "PatientVisitId");

            // The seed runs after all tables and indexes exist. On the newly created table, the
            // AUTOINCREMENT Id gives the OPD row Id 1, with Cost and both dates left null.
            migrationBuilder.CreateIndex(
                name: "IX_User_RoleId",
                table: "User",
                column: "RoleId");
            // The treatment catalogue has no route to add to it; OPD is the one treatment the code names.
            migrationBuilder.InsertData(
                table: "TreatmentMasterData",
                columns: new[] { "TreatmentName", "IsDeleted" },
                columnTypes: new[] { "TEXT", "INTEGER" },
                values: new object[] { "OPD", false });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops each referencing table before its principal, for example
            // EmployeeAttendance before EmployeeMasterData and PatientVisitTreatment before both
            // patientVisit and PatientTreatmentMaster. In SQLite, dropping a principal first would
            // run foreign-key checks against the rows still pointing at it. Dropping a table also
            // removes its indexes and rows, including the seeded OPD row, so Down discards all
            // stored data.
            migrationBuilder.DropTable(
                name: "Department");

            migrationBuilder.DropTable(
                name: "EmployeeAttendance");

            migrationBuilder.DropTable(
                name: "Logger");

            migrationBuilder.DropTable(
                name: "NfcCardMapping");

            migrationBuilder.DropTable(
                name: "patientNfcCardMapping");

            migrationBuilder.DropTable(
                name: "PatientVisitTreatment");

            migrationBuilder.DropTable(
                name: "User");

            // EmployeeMasterData is dropped only after EmployeeAttendance, the one table that
            // references it.
            migrationBuilder.DropTable(
                name: "EmployeeMasterData");

            // PatientTreatmentMaster follows PatientVisitTreatment, whose PatientTreatmentId
            // pointed at it, and precedes the two tables it references.
            migrationBuilder.DropTable(
                name: "PatientTreatmentMaster");

            migrationBuilder.DropTable(
                name: "patientVisit");

            // Role goes after User, whose RoleId pointed at it.
            migrationBuilder.DropTable(
                name: "Role");

            migrationBuilder.DropTable(
                name: "TreatmentMasterData");

            // PatientMasterData is dropped last because both patientVisit and
            // PatientTreatmentMaster referenced it.
            migrationBuilder.DropTable(
                name: "PatientMasterData");
        }
    }
}
