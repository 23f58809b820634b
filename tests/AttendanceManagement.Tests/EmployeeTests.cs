/*
 * Exercises the employee, department and attendance endpoints, including NFC card mapping and
 * punching, against an in-process API. One ApiFactory is shared by every test in the class, so
 * each test adds its own employee through AddEmployeeAsync and filters results by that id instead
 * of relying on totals. Card UIDs differ between tests so that a mapping made in one test does not
 * collide with another. The report test inserts an attendance row directly to fix its date, then
 * reads the computed report back over HTTP.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using AttendanceManagement.Domain.Entities;
using AttendanceManagement.Domain.Enums;

using static AttendanceManagement.Tests.ApiFactory;

namespace AttendanceManagement.Tests;

public class EmployeeTests : IClassFixture<ApiFactory>
{
    private readonly ApiFactory _factory;

    public EmployeeTests(ApiFactory factory) => _factory = factory;

    /// <summary>
    /// Posts a new employee and returns the generated empId from the response body, so tests can
    /// address the employee by id.
    /// </summary>
    private static async Task<int> AddEmployeeAsync(HttpClient client, string name) =>
        (await JsonAsync(await client.PostAsJsonAsync("/api/Employee", new { EmpName = name, PhoneNumber = "555", Email = "e@x" }))).GetProperty("empId").GetInt32();

    [Fact]
    public async Task Employees_Crud()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        var id = await AddEmployeeAsync(client, "Asha");
        // The list is checked with Contains because other tests in the class add employees too.
        Assert.Contains((await JsonAsync(await client.GetAsync("/api/Employee"))).EnumerateArray(), e => e.GetProperty("empId").GetInt32() == id);

        // The employee id travels in the body; the route has none.
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync("/api/Employee", new { EmpId = id, EmpName = "Asha K", PhoneNumber = "556", Email = "a@x" })).StatusCode);
        Assert.Equal("Asha K", (await JsonAsync(await client.GetAsync($"/api/Employee/{id}"))).GetProperty("empName").GetString());

        // Once deleted, the employee gives 404 for read, update and delete alike.
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/Employee/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/Employee/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsJsonAsync("/api/Employee", new { EmpId = id, EmpName = "x" })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"/api/Employee/{id}")).StatusCode);
    }

    [Fact]
    public async Task Departments_CrudWithoutToken()
    {
        // Every call here uses a client with no token, so all department routes are expected to be
        // open.
        var client = _factory.CreateClient();
        var id = (await JsonAsync(await client.PostAsJsonAsync("/api/Department", new { Name = "OPD" }))).GetProperty("id").GetInt32();

        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync("/api/Department", new { ID = id, Name = "Dental" })).StatusCode);
        Assert.Equal("Dental", (await JsonAsync(await client.GetAsync($"/api/Department/{id}"))).GetProperty("name").GetString());
        Assert.Contains((await JsonAsync(await client.GetAsync("/api/Department"))).EnumerateArray(), d => d.GetProperty("id").GetInt32() == id);

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/Department/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/Department/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsJsonAsync("/api/Department", new { ID = id, Name = "x" })).StatusCode);
    }

    [Fact]
    public async Task AttendanceByEmployeeId_IsOpen_ThenListedAndDeleted()
    {
        var authorized = await _factory.CreateAuthorizedClientAsync();
        var empId = await AddEmployeeAsync(authorized, "Ravi");
        // Recording attendance by employee id uses a client with no token, while listing, reading
        // and deleting records use the authorized client.
        var open = _factory.CreateClient();

        // The POST has no body; the employee id in the route is enough, and the response carries
        // the employee's name.
        var attendance = await JsonAsync(await open.PostAsync($"/api/EmployeeAttendance/{empId}", null));
        Assert.Equal("Ravi", attendance.GetProperty("empName").GetString());
        // An employee id that does not exist gives 404 instead of creating a record.
        Assert.Equal(HttpStatusCode.NotFound, (await open.PostAsync("/api/EmployeeAttendance/9999", null)).StatusCode);

        var id = attendance.GetProperty("id").GetInt32();
        Assert.Contains((await JsonAsync(await authorized.GetAsync("/api/EmployeeAttendance"))).EnumerateArray(), a => a.GetProperty("id").GetInt32() == id);
        Assert.Equal(empId, (await JsonAsync(await authorized.GetAsync($"/api/EmployeeAttendance/{id}"))).GetProperty("empId").GetInt32());
        Assert.Equal(HttpStatusCode.OK, (await authorized.DeleteAsync($"/api/EmployeeAttendance/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await authorized.GetAsync($"/api/EmployeeAttendance/{id}")).StatusCode);
    }

    [Fact]
    public async Task Nfc_MapCard_LookUp_PunchInThenOut()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        var empId = await AddEmployeeAsync(client, "Meena");
        // Once mapped, the same UID finds the employee through the NFC lookup and through the
        // cardUid filter on the employee list, whose entries expose the card as cardId.
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("/api/EmployeeAttendance/nfc/map", new { cardUid = "04AABBCC", empId })).StatusCode);

        Assert.Equal(empId, (await JsonAsync(await client.GetAsync("/api/EmployeeAttendance/nfc/employee?cardUid=04AABBCC"))).GetProperty("empId").GetInt32());
        Assert.Equal("04AABBCC", (await JsonAsync(await client.GetAsync("/api/Employee?cardUid=04AABBCC")))[0].GetProperty("cardId").GetString());

        // The first tap opens a record with a punch-in time and no punch-out.
        var first = await JsonAsync(await client.PostAsJsonAsync("/api/EmployeeAttendance/nfc/punch", new { cardUid = "04AABBCC" }));
        Assert.Equal(JsonValueKind.Null, first.GetProperty("punchOutTime").ValueKind);
        // A second tap updates that same record instead of opening another: id and punch-in stay
        // the same, and a punch-out is set.
        var second = await JsonAsync(await client.PostAsJsonAsync("/api/EmployeeAttendance/nfc/punch", new { cardUid = "04AABBCC" }));
        Assert.Equal(first.GetProperty("id").GetInt32(), second.GetProperty("id").GetInt32());
        Assert.Equal(first.GetProperty("punchInTime").GetString(), second.GetProperty("punchInTime").GetString());
        // Times come back as TimeSpan strings and are parsed before comparing; >= allows equal
        // times when both taps land together.
        Assert.True(TimeSpan.Parse(second.GetProperty("punchOutTime").GetString()!) >= TimeSpan.Parse(first.GetProperty("punchInTime").GetString()!));

        // A replacement card: the list still loads and shows the employee's most recently mapped card.
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("/api/EmployeeAttendance/nfc/map", new { cardUid = "04AABBCD", empId })).StatusCode);
        Assert.Equal("04AABBCD", (await JsonAsync(await client.GetAsync("/api/Employee"))).EnumerateArray().Single(e => e.GetProperty("empId").GetInt32() == empId).GetProperty("cardId").GetString());
    }

    [Fact]
    public async Task Nfc_UnmappedCardOrGoneEmployeeIsNotFound_BlankCardOnMapIsBadRequest()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/EmployeeAttendance/nfc/employee?cardUid=UNKNOWN")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync("/api/EmployeeAttendance/nfc/punch", new { cardUid = "UNKNOWN" })).StatusCode);
        // An unknown card filters the employee list down to an empty array rather than giving 404.
        Assert.Equal(0, (await JsonAsync(await client.GetAsync("/api/Employee?cardUid=UNKNOWN"))).GetArrayLength());

        var empId = await AddEmployeeAsync(client, "Gone");
        // A UID of only whitespace counts as blank and is refused with 400 and a plain message,
        // even though the employee exists.
        var blank = await client.PostAsJsonAsync("/api/EmployeeAttendance/nfc/map", new { cardUid = " ", empId });
        Assert.Equal(HttpStatusCode.BadRequest, blank.StatusCode);
        Assert.Equal("Card UID is blank or the employee does not exist.", await blank.Content.ReadAsStringAsync());

        // The mapping outlives its deleted employee; a tap then finds no employee.
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("/api/EmployeeAttendance/nfc/map", new { cardUid = "04DEAD", empId })).StatusCode);
        // The delete's result is not checked; only the punch that follows matters.
        await client.DeleteAsync($"/api/Employee/{empId}");
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync("/api/EmployeeAttendance/nfc/punch", new { cardUid = "04DEAD" })).StatusCode);
    }

    [Fact]
    public async Task Report_ShowsPresentAbsentAndWeekOff()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        var empId = await AddEmployeeAsync(client, "Kiran");
        // Seeds one punch-in on 1 March 2024 with no punch-out, bypassing the API so the date can
        // be fixed in the past.
        await _factory.WithDbAsync(async db =>
        {
            db.EmployeeAttendance.Add(new EmployeeAttendance { EmpId = empId, Date = new DateOnly(2024, 3, 1), PunchInTime = new TimeSpan(9, 0, 0) });
            await db.SaveChangesAsync();
        });

        // 1 March 2024 is a Friday: Friday present, the weekend off, Monday absent.
        var rows = (await JsonAsync(await client.GetAsync("/api/EmployeeAttendance/report?startDate=2024-03-01&endDate=2024-03-04")))
            .EnumerateArray().Where(r => r.GetProperty("empId").GetInt32() == empId)
            .Select(r => (AttendanceStatus)r.GetProperty("status").GetInt32()).ToList();
        // The report also holds employees from other tests in the shared fixture, so rows are
        // filtered to this employee, and status is read as the enum's integer value. The inclusive
        // range gives four rows for 1 to 4 March, in date order.
        Assert.Equal(new[] { AttendanceStatus.Present, AttendanceStatus.WeekOff, AttendanceStatus.WeekOff, AttendanceStatus.Absent }, rows);
    }
}
