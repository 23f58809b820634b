/*
 * Seeds patients, visits and treatment plans straight into the database and checks the exact JSON
 * that each dashboard and report route returns. StartAsync builds the rows from a callback that
 * receives the seeded treatment named OPD, saves them in one SaveChangesAsync, and only then hands
 * back a signed-in client. Each test disposes its factory when done. The builders Patient, Visit,
 * OnVisit and Plan fill only the fields that the counts depend on, so every expected number can be
 * traced back to the rows listed in the test.
 */
using System.Net.Http.Json;
using AttendanceManagement.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace AttendanceManagement.Tests;

/// <summary>
/// Each test starts its own API on its own database, since the dashboard counts cover every row.
/// </summary>
public class DashboardReportTests
{
    private static readonly DateOnly March10 = new(2023, 3, 10);

    /// <summary>
    /// Patients made with deleted: true are soft-deleted, and the expected counts show they are
    /// left out.
    /// </summary>
    private static PatientMasterData Patient(bool deleted = false) => new() { Name = "P", PhoneNumber1 = "1", Gender = "M", IsDeleted = deleted };

    private static PatientVisit Visit(PatientMasterData patient, DateOnly date, int received = 0, bool deleted = false) =>
        new() { Patient = patient, VisitDate = date, ReceivedAmount = received, IsDeleted = deleted };

    /// <summary>
    /// Treatments holds treatment ids as comma-separated text, and OPD may appear anywhere in that
    /// list. plan is passed with the null-forgiving operator, so a row made without a plan carries
    /// no treatment master.
    /// </summary>
    private static PatientVisitTreatment OnVisit(PatientVisit visit, string? treatments = null, PatientTreatmentMaster? plan = null) =>
        new() { PatientVisit = visit, Treatments = treatments, PatientTreatmentMaster = plan! };

    /// <summary>
    /// A plan with closed set to null or false counts as open; EndDate decides which month a closed
    /// plan falls in.
    /// </summary>
    private static PatientTreatmentMaster Plan(TreatmentMasterData treatment, bool? closed = null, DateOnly? end = null) =>
        new() { Treatment = treatment, CloseTreatment = closed, EndDate = end };

    /// <summary>Starts an API, adds what <paramref name="rows"/> makes (given the seeded OPD) and returns a signed-in client.</summary>
    private static async Task<(ApiFactory, HttpClient)> StartAsync(Func<TreatmentMasterData, IEnumerable<object>> rows)
    {
        var factory = new ApiFactory();
        await factory.WithDbAsync(async db =>
        {
            // SingleAsync needs exactly one treatment named OPD in the fresh database, and the
            // seed provides it.
            db.AddRange(rows(await db.TreatmentMasterData.SingleAsync(t => t.TreatmentName == "OPD")));
            await db.SaveChangesAsync();
        });
        return (factory, await factory.CreateAuthorizedClientAsync());
    }

    [Fact]
    public async Task QuickView_CountsPatientsVisitsOpdsAndTreatments()
    {
        // Dates follow the local clock, so "this month" is whatever month the test runs in;
        // lastMonth always falls in a different month from today.
        var today = DateOnly.FromDateTime(DateTime.Now);
        var lastMonth = today.AddMonths(-1);
        var (factory, client) = await StartAsync(opd =>
        {
            var (p1, p2) = (Patient(), Patient());
            var (v1, v2, old) = (Visit(p1, today), Visit(p2, today), Visit(p2, lastMonth));
            var other = new TreatmentMasterData { TreatmentName = "Physio" };
            return new object[]
            {
                Patient(deleted: true), v1, Visit(p1, today), v2, old, Visit(p1, today, deleted: true),
                // Two rows of one visit naming OPD count once; "11" is not OPD's id; last month's OPD is left out.
                OnVisit(v1, $"{opd.Id},7"), OnVisit(v1, $"7,{opd.Id}"), OnVisit(v2, "11"), OnVisit(old, $"{opd.Id}"),
                Plan(other), Plan(other, closed: false), Plan(other, true, today), Plan(other, true, lastMonth)
            };
        });
        using (factory)
        {
            // Worked counts: totalPatients 2 leaves out the deleted patient;
            // patientsVisitedThisMonth 2 is p1 and p2; totalVisitsThisMonth 3 is v1, p1's second
            // visit and v2, without the deleted visit or last month's; openTreatments 2 are the
            // null and false plans; closedTreatmentsThisMonth 1 is the plan closed today.
            Assert.Equal("""{"totalPatients":2,"patientsVisitedThisMonth":2,"totalVisitsThisMonth":3,"opDs":1,"openTreatments":2,"closedTreatmentsThisMonth":1}""",
                await client.GetStringAsync("/api/Dashboard/QuickView"));
        }
    }

    [Fact]
    public async Task VisitedByMonthAndByDay_AndOpdsByDay()
    {
        var today = DateOnly.FromDateTime(DateTime.Now);
        var (factory, client) = await StartAsync(opd =>
        {
            var (p1, p2) = (Patient(), Patient());
            var (a, b, c) = (Visit(p1, new(2023, 3, 5)), Visit(p1, new(2023, 3, 5)), Visit(p2, new(2023, 3, 20)));
            return new object[]
            {
                a, b, c, Visit(p1, new(2023, 4, 1)), Visit(p2, new(2023, 3, 6), deleted: true), Visit(p2, today),
                OnVisit(a, $"{opd.Id}"), OnVisit(b, "9"), OnVisit(c, $"9,{opd.Id}"), OnVisit(c, $"{opd.Id}")
            };
        });
        using (factory)
        {
            // Month rows count distinct patients, oldest month first: March 2023 has three visits
            // but only p1 and p2, April has one, and today's month adds one. The deleted visit on
            // 6 March adds nothing.
            Assert.Equal($$"""[{"year":2023,"month":3,"patientCount":2},{"year":2023,"month":4,"patientCount":1},{"year":{{today.Year}},"month":{{today.Month}},"patientCount":1}]""",
                await client.GetStringAsync("/api/Dashboard/PatientsVisitedByMonth"));
            // Day rows count visits, not patients: p1's two visits on the 5th give 2.
            Assert.Equal("""[{"day":5,"count":2},{"day":20,"count":1}]""", await client.GetStringAsync("/api/Dashboard/PatientsVisitedByDay?year=2023&month=3"));
            // With no year or month the current month is used, and only today's visit falls in it.
            Assert.Equal($$"""[{"day":{{today.Day}},"count":1}]""", await client.GetStringAsync("/api/Dashboard/PatientsVisitedByDay"));
            // On the 5th only visit a names OPD, since b names only "9". On the 20th visit c names
            // OPD in two rows but counts once.
            Assert.Equal("""[{"day":5,"count":1},{"day":20,"count":1}]""", await client.GetStringAsync("/api/Dashboard/OpdsByDay?year=2023&month=3"));
        }
    }

    [Fact]
    public async Task OpenAndClosedTreatmentsByType_GiveShares()
    {
        var (factory, client) = await StartAsync(opd =>
        {
            var (physio, massage) = (new TreatmentMasterData { TreatmentName = "Physio" }, new TreatmentMasterData { TreatmentName = "Massage" });
            return new object[]
            {
                Plan(physio), Plan(physio, false), Plan(physio), Plan(massage),
                Plan(massage, true, March10), Plan(massage, true, new(2023, 3, 31)), Plan(physio, true, March10), Plan(physio, true, new(2023, 4, 1))
            };
        });
        using (factory)
        {
            // Shares are taken over all open plans: Physio 3 of 4 is 75 and Massage 1 of 4 is 25,
            // with the larger count listed first.
            Assert.Equal("""[{"treatmentName":"Physio","count":3,"percentage":75},{"treatmentName":"Massage","count":1,"percentage":25}]""",
                await client.GetStringAsync("/api/Dashboard/OpenTreatmentsByType"));
            // Only plans closed with an end date in March 2023 count, the 31st included, while the
            // plan ending 1 April is left out. Massage 2 of 3 and Physio 1 of 3 are rounded to two
            // decimals, 66.67 and 33.33.
            Assert.Equal("""[{"treatmentName":"Massage","count":2,"percentage":66.67},{"treatmentName":"Physio","count":1,"percentage":33.33}]""",
                await client.GetStringAsync("/api/Dashboard/ClosedTreatmentsByType?year=2023&month=3"));
        }
    }

    [Fact]
    public async Task Report_SplitsVisitIncomeAcrossItsTreatments_WithinRange()
    {
        var (factory, client) = await StartAsync(opd =>
        {
            var (p1, p2) = (Patient(), Patient());
            var (physio, massage) = (new TreatmentMasterData { TreatmentName = "Physio" }, new TreatmentMasterData { TreatmentName = "Massage" });
            var (shared, last, outside) = (Visit(p1, March10, 100), Visit(p2, new(2023, 3, 31), 30), Visit(p1, new(2023, 4, 1), 500));
            return new object[]
            {
                OnVisit(shared, plan: Plan(physio)), OnVisit(shared, plan: Plan(massage)),
                OnVisit(last, plan: Plan(physio)), OnVisit(outside, plan: Plan(physio))
            };
        });
        using (factory)
        {
            // Both dates are inclusive, so the visit on 31 March is in range and the 1 April visit
            // with 500 received is not.
            var response = await client.PostAsJsonAsync("/api/Report/GetReport", new { startDate = "2023-03-01", endDate = "2023-03-31" });
            // The shared visit's 100 is split over its two treatments, 50 each, so Physio gets 50
            // + 30 = 80 and Massage gets 50. patientIncome 130 is 100 + 30, counting each visit
            // once. patientCount 3 equals the per-treatment patients 1 + 2, not the two distinct
            // patients.
            Assert.Equal("""{"portionsIncome":91,"patientCount":3,"patientIncome":130,"dataSource":"EfCoreFallback","items":[{"treatment":"Massage","count":1,"patients":1,"totalIncome":50},{"treatment":"Physio","count":2,"patients":2,"totalIncome":80}]}""",
                await response.Content.ReadAsStringAsync());
        }
    }
}
