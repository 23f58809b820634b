/*
 * Tests the patient, patient-visit, NFC card and treatment endpoints end to end, mixing HTTP calls
 * with direct reads and writes through WithDbAsync and the DI container. One ApiFactory serves the
 * whole class, so each test makes its own patient with AddPatientAsync and uses card UIDs that no
 * other test uses. MapAsync links a card to a patient, and later steps such as lookup by card,
 * punching and the paged visit listing depend on that mapping. The treatment test also touches the
 * file system: it reads the uploaded X-ray back from the configured upload folder and then deletes
 * it.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using AttendanceManagement.Application.Interfaces.Repositories;
using AttendanceManagement.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Hosting;

using static AttendanceManagement.Tests.ApiFactory;

namespace AttendanceManagement.Tests;

public class PatientTests : IClassFixture<ApiFactory>
{
    private readonly ApiFactory _factory;

    public PatientTests(ApiFactory factory) => _factory = factory;

    /// <summary>
    /// Creates a patient with a date-only DOB and returns its generated patientId; a DOB with a
    /// time part is refused, as the update test shows.
    /// </summary>
    private static async Task<int> AddPatientAsync(HttpClient client, string name) =>
        (await JsonAsync(await client.PostAsJsonAsync("/api/Patient", new { name, phoneNumber1 = "98450", gender = "F", dob = "1990-05-01" })))
            .GetProperty("patientId").GetInt32();

    /// <summary>
    /// Posts the card-to-patient mapping and returns the raw response, so callers can check for
    /// 200, 409 or 400.
    /// </summary>
    private static Task<HttpResponseMessage> MapAsync(HttpClient client, string cardUid, int patientId) =>
        client.PostAsJsonAsync("/api/PatientVisit/nfc/map", new { cardUid, patientId });

    [Fact]
    public async Task AddPatient_FoundByNameAndByCard_PagedSearchIsOpen()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        var id = await AddPatientAsync(client, "Asha Rao");
        // The open client has no token, and the paged patient search is expected to work with it.
        var open = _factory.CreateClient();

        // Lower-case "asha" finds "Asha Rao", so the search ignores case and matches a fragment of
        // the name.
        var byName = await JsonAsync(await open.GetAsync("/api/Patient/paged?pageNumber=1&pageSize=10&search=asha"));
        Assert.Equal(1, byName.GetProperty("totalCount").GetInt32());
        Assert.Equal(id, byName.GetProperty("patientMasterData")[0].GetProperty("patientId").GetInt32());

        // The UID is sent with spaces around it; the lookups below use the bare UID, and the
        // stored cardUid comes back trimmed.
        Assert.Equal(HttpStatusCode.OK, (await MapAsync(client, " CARD-ASHA ", id)).StatusCode);
        var byCard = (await JsonAsync(await open.GetAsync("/api/Patient/paged?pageNumber=1&pageSize=10&cardUid=CARD-ASHA"))).GetProperty("patientMasterData")[0];
        Assert.Equal("Asha Rao", byCard.GetProperty("name").GetString());
        Assert.Equal("CARD-ASHA", byCard.GetProperty("cardUid").GetString());
        Assert.Equal(id, (await JsonAsync(await client.GetAsync("/api/PatientVisit/nfc/patient?cardUid=CARD-ASHA"))).GetProperty("patientId").GetInt32());
        // An unmapped card gives 404 on the NFC lookup.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/PatientVisit/nfc/patient?cardUid=NONE")).StatusCode);
    }

    [Fact]
    public async Task UpdatePatient_SoftDelete_AndRestore()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        var id = await AddPatientAsync(client, "Ravi");
        var put = await client.PutAsJsonAsync("/api/Patient", new { patientId = id, name = "Ravi K", phoneNumber1 = "1", gender = "M", dob = "2000-01-01" });
        Assert.Equal(HttpStatusCode.OK, put.StatusCode);
        Assert.Equal("Ravi K", (await JsonAsync(await client.GetAsync($"/api/Patient/{id}"))).GetProperty("name").GetString());

        // Deletion is soft: afterwards the patient gives 404 by id and is missing from the plain
        // list, yet a showDeleted paged search finds it, and revoke brings it back.
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/Patient/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/Patient/{id}")).StatusCode);
        Assert.DoesNotContain((await JsonAsync(await client.GetAsync("/api/Patient"))).EnumerateArray(), p => p.GetProperty("patientId").GetInt32() == id);
        var deleted = await JsonAsync(await client.GetAsync("/api/Patient/paged?pageNumber=1&pageSize=10&search=Ravi K&showDeleted=true"));
        Assert.Equal(id, deleted.GetProperty("patientMasterData")[0].GetProperty("patientId").GetInt32());

        Assert.Equal(HttpStatusCode.OK, (await client.PutAsync($"/api/Patient/{id}/revoke", null)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/api/Patient/{id}")).StatusCode);
        // 9999 is taken as an id that no test creates; updating or deleting it gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsJsonAsync("/api/Patient", new { patientId = 9999, name = "x" })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync("/api/Patient/9999")).StatusCode);

        // A DOB with a time part is bad input: 400 with a plain-text message.
        var badDob = await client.PostAsJsonAsync("/api/Patient", new { name = "X", phoneNumber1 = "1", gender = "M", dob = "1990-05-01T00:00:00" });
        // The rest of the patient is valid, so the 400 comes from the DOB alone, and the body is
        // sent as text/plain.
        Assert.Equal(HttpStatusCode.BadRequest, badDob.StatusCode);
        Assert.Equal("text/plain", badDob.Content.Headers.ContentType!.MediaType);
    }

    [Fact]
    public async Task MapCard_LogsStepsUnderOneTrace_OtherPatientIsConflict_UnknownPatientIsBadRequest_NewCardReplacesOld()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        var first = await AddPatientAsync(client, "Meena");
        var second = await AddPatientAsync(client, "Gopal");

        Assert.Equal(HttpStatusCode.OK, (await MapAsync(client, "CARD-MAP", first)).StatusCode);
        // The map action is expected to write five log rows under one TraceId. The row with the
        // step 5 success text for this card and patient supplies that TraceId, and Single requires
        // it to be the only such row.
        await _factory.WithDbAsync(async db =>
        {
            var logs = await db.Logger.Where(l => l.ControllerName == "PatientVisitController" && l.ActionMethod == "MapCardToPatient").ToListAsync();
            var done = logs.Single(l => l.RequestPayload == $"Step 5: Card mapped successfully | CardUid=CARD-MAP, PatientId={first}");
            Assert.Equal(5, logs.Count(l => l.TraceId == done.TraceId));
        });

        // A card already mapped to another patient gives 409, with a non-empty explanation in the
        // body.
        var taken = await MapAsync(client, "CARD-MAP", second);
        Assert.Equal(HttpStatusCode.Conflict, taken.StatusCode);
        Assert.False(string.IsNullOrWhiteSpace(await taken.Content.ReadAsStringAsync()));
        // An unknown patient gives 400 here, not 404, and is tried with a card that is not yet
        // mapped.
        Assert.Equal(HttpStatusCode.BadRequest, (await MapAsync(client, "CARD-NEW", 9999)).StatusCode);

        // The repository comes from a fresh DI scope that is disposed after the call, and its
        // AddOrUpdateAsync is used directly to map a second card to the same patient without going
        // through the controller.
        using (var scope = _factory.Services.CreateScope())
            await scope.ServiceProvider.GetRequiredService<IPatientNfcCardMappingRepository>().AddOrUpdateAsync(new PatientNfcCardMapping { Uid = "CARD-NEXT", PatientId = first });
        // The patient list then shows the newer card, CARD-NEXT, instead of CARD-MAP.
        var meena = (await JsonAsync(await client.GetAsync("/api/Patient"))).EnumerateArray().Single(p => p.GetProperty("patientId").GetInt32() == first);
        Assert.Equal("CARD-NEXT", meena.GetProperty("cardUid").GetString());
    }

    [Fact]
    public async Task PunchByCard_RecordsVisitDatedTodayInIndia_UnmappedOrDeletedPatientIsNotFound()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        var id = await AddPatientAsync(client, "Lakshmi");
        await MapAsync(client, "CARD-PUNCH", id);

        var visit = await JsonAsync(await client.PostAsJsonAsync("/api/PatientVisit/nfc/punch", new { cardUid = "CARD-PUNCH" }));
        // The expected date is computed in the Asia/Kolkata time zone to match the date the punch
        // stores; close to midnight there it can differ from the machine's local date.
        var today = DateOnly.FromDateTime(TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("Asia/Kolkata")));
        Assert.Equal(today.ToString("yyyy-MM-dd"), visit.GetProperty("visitDate").GetString());
        Assert.Equal(id, visit.GetProperty("patientId").GetInt32());
        // The visit carries the card UID that created it.
        Assert.Equal("CARD-PUNCH", visit.GetProperty("cardUid").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync("/api/PatientVisit/nfc/punch", new { cardUid = "UNMAPPED" })).StatusCode);
        await client.DeleteAsync($"/api/Patient/{id}");
        // Once the patient is deleted, punching with its card gives 404, the same as an unmapped
        // card.
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync("/api/PatientVisit/nfc/punch", new { cardUid = "CARD-PUNCH" })).StatusCode);
    }

    [Fact]
    public async Task AddVisitById_ReadListDelete_UnknownPatientIsNotFound()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        var id = await AddPatientAsync(client, "Suresh");
        // The visit is created from the patient id in the route, with no body.
        var visitId = (await JsonAsync(await client.PostAsync($"/api/PatientVisit/{id}", null))).GetProperty("id").GetInt32();

        Assert.Equal("Suresh", (await JsonAsync(await client.GetAsync($"/api/PatientVisit/{visitId}"))).GetProperty("patientName").GetString());
        Assert.Contains((await JsonAsync(await client.GetAsync("/api/PatientVisit"))).EnumerateArray(), v => v.GetProperty("id").GetInt32() == visitId);
        // Deleting the visit removes it from the list.
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/PatientVisit/{visitId}")).StatusCode);
        Assert.DoesNotContain((await JsonAsync(await client.GetAsync("/api/PatientVisit"))).EnumerateArray(), v => v.GetProperty("id").GetInt32() == visitId);

        // The same unknown id gives 404 for creating, reading and deleting a visit.
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsync("/api/PatientVisit/9999", null)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/PatientVisit/9999")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync("/api/PatientVisit/9999")).StatusCode);
    }

    [Fact]
    public async Task PagedVisits_FilterByPatientAndInclusiveDates_CarryCardUid()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        var id = await AddPatientAsync(client, "Farah");
        await MapAsync(client, "CARD-PAGED", id);
        // Inserts four visits directly: two inside the 10 to 20 January window and two one day
        // outside it. None of them sets a card UID of its own.
        await _factory.WithDbAsync(async db =>
        {
            foreach (var day in new[] { "2024-01-09", "2024-01-10", "2024-01-20", "2024-01-21" })
                db.PatientVisit.Add(new PatientVisit { PatientId = id, VisitDate = DateOnly.Parse(day) });
            await db.SaveChangesAsync();
        });

        // Without date filters, all four of this patient's visits are counted.
        var all = await JsonAsync(await client.GetAsync($"/api/PatientVisit/paged?pageNumber=1&pageSize=10&patientId={id}"));
        Assert.Equal(4, all.GetProperty("totalCount").GetInt32());
        // Both ends of the range are inclusive, so the 10th and the 20th count and the 9th and the
        // 21st do not. With pageSize 1, the two matches make 2 pages.
        var paged = await JsonAsync(await client.GetAsync($"/api/PatientVisit/paged?pageNumber=1&pageSize=1&patientId={id}&fromDate=2024-01-10&toDate=2024-01-20"));
        Assert.Equal(2, paged.GetProperty("totalCount").GetInt32());
        Assert.Equal(2, paged.GetProperty("totalPages").GetInt32());
        var first = paged.GetProperty("patientVisit")[0];
        // The first page holds the 20th, so visits come newest first. Its cardUid comes from the
        // patient's card mapping, since the inserted rows set none.
        Assert.Equal("2024-01-20", first.GetProperty("visitDate").GetString());
        Assert.Equal("CARD-PAGED", first.GetProperty("cardUid").GetString());
    }

    [Fact]
    public async Task Treatment_UploadOpensOpdCourse_UpdateClosesIt_Prefill_MissingVisitIsBadRequest()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        var patientId = await AddPatientAsync(client, "Nila");
        var visitId = (await JsonAsync(await client.PostAsync($"/api/PatientVisit/{patientId}", null))).GetProperty("id").GetInt32();
        // The seeded treatment named OPD is found by name to get its id.
        var opd = (await JsonAsync(await client.GetAsync("/api/Treatment"))).EnumerateArray().Single(t => t.GetProperty("treatmentName").GetString() == "OPD");
        // Builds the multipart form that every treatment call needs: the visit id and the OPD
        // treatment id, plus any extra named fields. JsonElement.ToString writes the id as the
        // number's raw text.
        MultipartFormDataContent Form(int visit, params (string Name, string Value)[] fields)
        {
            var form = new MultipartFormDataContent { { new StringContent(visit.ToString()), "PatientVisitId" }, { new StringContent(opd.GetProperty("id").ToString()), "Treatments" } };
            foreach (var (name, value) in fields) form.Add(new StringContent(value), name);
            return form;
        }

        var create = Form(visitId, ("DoctorComment", "first"), ("TotalAmount", "500"), ("ReceivedAmount", "200"));
        // The X-ray goes as a file part named XrayFile, and only its extension is checked in the
        // returned mapXray name.
        create.Add(new ByteArrayContent([1, 2, 3]), "XrayFile", "chest.png");
        var created = await JsonAsync(await client.PostAsync("/api/PatientTreatment", create));
        var xray = created.GetProperty("mapXray").GetString()!;
        Assert.EndsWith(".png", xray);
        var env = _factory.Services.GetRequiredService<IWebHostEnvironment>();
        // The file is stored under the content root, in the folder named by the UploadFolder
        // setting, under the returned name and with its bytes unchanged. It is deleted afterwards
        // so the upload folder is left as it was.
        var stored = Path.Combine(env.ContentRootPath, _factory.Services.GetRequiredService<IConfiguration>()["UploadFolder"]!, xray);
        Assert.Equal([1, 2, 3], await File.ReadAllBytesAsync(stored));
        File.Delete(stored);

        // Saving a treatment with OPD opened one course for the patient, whose label starts with
        // the patient name followed by OPD.
        var course = (await JsonAsync(await client.GetAsync($"/api/PatientTreatmentMaster/open?patientId={patientId}"))).EnumerateArray().Single();
        Assert.StartsWith("Nila-OPD-", course.GetProperty("label").GetString());
        var masterId = course.GetProperty("id").GetInt32();

        var treatmentId = created.GetProperty("id").GetInt32();
        // The update names the course by PatientTreatmentId and closes it; passing the stored file
        // name in ExistingXrayFileNames keeps the X-ray, as the prefill shows.
        var update = Form(visitId, ("DoctorComment", "closed"), ("PatientTreatmentId", masterId.ToString()), ("CloseTreatment", "true"), ("ExistingXrayFileNames", xray));
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsync($"/api/PatientTreatment/{treatmentId}", update)).StatusCode);
        // A closed course drops out of the open list but is still listed by patient.
        Assert.Empty((await JsonAsync(await client.GetAsync($"/api/PatientTreatmentMaster/open?patientId={patientId}"))).EnumerateArray());
        var row = (await JsonAsync(await client.GetAsync($"/api/PatientTreatmentMaster/by-patient?patientId={patientId}"))).EnumerateArray().Single();
        Assert.True(row.GetProperty("closeTreatment").GetBoolean());
        // balanceDue 300 is the 500 total less the 200 received at creation; the update sent no
        // amounts and the balance stayed the same.
        Assert.Equal(300, row.GetProperty("balanceDue").GetInt32());

        // Prefill for the course returns the latest comment and the X-ray name that was kept.
        var prefill = await JsonAsync(await client.GetAsync($"/api/PatientTreatmentMaster/{masterId}/prefill"));
        Assert.Equal("closed", prefill.GetProperty("doctorComment").GetString());
        Assert.Equal(xray, prefill.GetProperty("mapXray").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/PatientTreatmentMaster/9999/prefill")).StatusCode);
        Assert.Equal("closed", (await JsonAsync(await client.GetAsync($"/api/PatientTreatment/{treatmentId}"))).GetProperty("doctorComment").GetString());
        // Single holds only while no other test in this class saves a treatment.
        Assert.Single((await JsonAsync(await client.GetAsync("/api/PatientTreatment"))).EnumerateArray());
        // Updating an unknown treatment id gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsync("/api/PatientTreatment/9999", Form(visitId))).StatusCode);

        // Creating a treatment against a missing visit gives 400 rather than 404, and the message
        // names the visit id.
        var missing = await client.PostAsync("/api/PatientTreatment", Form(9999));
        Assert.Equal(HttpStatusCode.BadRequest, missing.StatusCode);
        Assert.Contains("9999", await missing.Content.ReadAsStringAsync());
    }
}
