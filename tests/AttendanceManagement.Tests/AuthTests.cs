/*
 * Drives the authentication, role and user endpoints over HTTP against an in-process API and
 * checks status codes and JSON fields. All tests in the class share one ApiFactory through the
 * xUnit class fixture, so data made by one test is still there in the next. Each test therefore
 * picks its own user and role names and checks lists with Contains rather than exact sizes. Routes
 * that need a token get a client from CreateAuthorizedClientAsync, while the registration and
 * password tests sign in themselves through LoginAsync.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

using static AttendanceManagement.Tests.ApiFactory;

namespace AttendanceManagement.Tests;

public class AuthTests : IClassFixture<ApiFactory>
{
    private readonly ApiFactory _factory;

    public AuthTests(ApiFactory factory) => _factory = factory;

    /// <summary>
    /// Posts the credentials to the login route and returns the raw response, so a caller can check
    /// the status code (401 for bad credentials) or read the token body through JsonAsync.
    /// </summary>
    private Task<HttpResponseMessage> LoginAsync(HttpClient client, string username, string password) =>
        client.PostAsJsonAsync("/api/Auth/login", new { Username = username, PasswordHash = password });

    [Fact]
    public async Task Register_ReturnsFiveKeys_LoginGivesToken_AndTakenNameIsConflict()
    {
        // Registration and login are called with a client that carries no token, so both routes
        // are expected to be reachable anonymously.
        var client = _factory.CreateClient();
        var register = await JsonAsync(await client.PostAsJsonAsync("/api/Auth/register", new { Username = "alice", PasswordHash = "pw" }));
        // A fresh registration must hand back five security keys; the change-password test below
        // spends one of them.
        Assert.Equal(5, register.GetProperty("securityKeys").GetArrayLength());

        // Registering a taken username again, even with another password, gives 409 and leaves the
        // first account alone, which the later login with "pw" confirms.
        var again = await client.PostAsJsonAsync("/api/Auth/register", new { Username = "alice", PasswordHash = "other" });
        Assert.Equal(HttpStatusCode.Conflict, again.StatusCode);

        var login = await JsonAsync(await LoginAsync(client, "alice", "pw"));
        Assert.False(string.IsNullOrEmpty(login.GetProperty("accessToken").GetString()));
        // Login must resolve to the same user id that registration returned.
        Assert.Equal(register.GetProperty("userId").GetInt32(), login.GetProperty("userId").GetInt32());
        Assert.Equal(HttpStatusCode.Unauthorized, (await LoginAsync(client, "alice", "wrong")).StatusCode);
    }

    [Fact]
    public async Task RoutesNeedToken()
    {
        var client = _factory.CreateClient();
        // Any role route called without a bearer token is expected to answer 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/api/Role")).StatusCode);
    }

    [Fact]
    public async Task Roles_Crud()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        var role = await JsonAsync(await client.PostAsJsonAsync("/api/Role", new { Name = "Doctor" }));
        var id = role.GetProperty("id").GetInt32();

        // The role id travels in the body, not the route.
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync("/api/Role", new { ID = id, Name = "Nurse" })).StatusCode);
        Assert.Equal("Nurse", (await JsonAsync(await client.GetAsync($"/api/Role/{id}"))).GetProperty("name").GetString());
        Assert.Contains((await JsonAsync(await client.GetAsync("/api/Role"))).EnumerateArray(), r => r.GetProperty("id").GetInt32() == id);

        // After a delete, reading, updating and deleting the same id all give 404, so a deleted
        // role is gone for every route.
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/Role/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/Role/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsJsonAsync("/api/Role", new { ID = id, Name = "x" })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"/api/Role/{id}")).StatusCode);
    }

    [Fact]
    public async Task CreateUserWithRole_ListsPagedBySearchAndCard()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        var roleId = (await JsonAsync(await client.PostAsJsonAsync("/api/Role", new { Name = "Reception" }))).GetProperty("id").GetInt32();
        // Creating a user through the user route returns the same five keys as self-registration.
        var created = await JsonAsync(await client.PostAsJsonAsync("/api/User", new { username = "bob-reception", passwordHash = "pw", roleId }));
        var userId = created.GetProperty("userId").GetInt32();
        Assert.Equal(5, created.GetProperty("securityKeys").GetArrayLength());

        // "bob-rec" is only part of the username and still matches; a totalCount of 1 holds only
        // while no other test in the class uses a name containing it.
        var paged = await JsonAsync(await client.GetAsync("/api/User/paged?pageNumber=1&pageSize=10&search=bob-rec"));
        Assert.Equal(1, paged.GetProperty("totalCount").GetInt32());
        var user = paged.GetProperty("users")[0];
        Assert.Equal(roleId, user.GetProperty("roleId").GetInt32());
        Assert.Equal("Reception", user.GetProperty("roleName").GetString());

        // No route in this file sets a user's card, so CardUid is written straight into the
        // database before the card filter is tried.
        await _factory.WithDbAsync(async db =>
        {
            (await db.User.FindAsync(userId))!.CardUid = "04A1B2C3";
            await db.SaveChangesAsync();
        });
        var byCard = await JsonAsync(await client.GetAsync("/api/User/paged?pageNumber=1&pageSize=10&cardUid=04A1B2C3"));
        var found = byCard.GetProperty("users")[0];
        Assert.Equal(userId, found.GetProperty("id").GetInt32());
        Assert.Equal("04A1B2C3", found.GetProperty("cardUid").GetString());
        Assert.Equal("Reception", found.GetProperty("roleName").GetString());
        // With showDeleted=true the same card filter finds nothing because this user is live, so
        // showDeleted lists only deleted users instead of adding them to the live ones.
        var deletedOnly = await JsonAsync(await client.GetAsync("/api/User/paged?pageNumber=1&pageSize=10&cardUid=04A1B2C3&showDeleted=true"));
        Assert.Equal(0, deletedOnly.GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task ChangePassword_KeyWorksOnce_MismatchRefused()
    {
        var client = _factory.CreateClient();
        var keys = (await JsonAsync(await client.PostAsJsonAsync("/api/Auth/register", new { Username = "carol", PasswordHash = "old" })))
            .GetProperty("securityKeys").EnumerateArray().Select(k => k.GetString()).ToList();
        var token = (await JsonAsync(await LoginAsync(client, "carol", "old"))).GetProperty("accessToken").GetString();
        // The bearer token stays on this client for the rest of the test, including the later
        // login calls.
        client.DefaultRequestHeaders.Authorization = new("Bearer", token);

        // "new" and "New" differ only in case, and that still counts as a mismatch.
        var mismatch = await client.PostAsJsonAsync("/api/User/change-password", new { securityKey = keys[0], newPassword = "new", confirmPassword = "New" });
        Assert.Equal(HttpStatusCode.BadRequest, mismatch.StatusCode);
        Assert.Equal("New password and confirm password must be the same.", await mismatch.Content.ReadAsStringAsync());

        // The key offered in the refused mismatch request still works here, so a failed request
        // does not use it up; success leaves 4 of the 5 keys.
        var changed = await JsonAsync(await client.PostAsJsonAsync("/api/User/change-password", new { securityKey = keys[0], newPassword = "new", confirmPassword = "new" }));
        Assert.Equal(4, changed.GetProperty("remainingKeysCount").GetInt32());
        // A spent key is refused with 400, not 401, and a plain-text message.
        var reused = await client.PostAsJsonAsync("/api/User/change-password", new { securityKey = keys[0], newPassword = "newer", confirmPassword = "newer" });
        Assert.Equal(HttpStatusCode.BadRequest, reused.StatusCode);
        Assert.Equal("Invalid or expired security key.", await reused.Content.ReadAsStringAsync());

        // The new password replaces the old one at once.
        Assert.Equal(HttpStatusCode.Unauthorized, (await LoginAsync(client, "carol", "old")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await LoginAsync(client, "carol", "new")).StatusCode);
    }

    [Fact]
    public async Task DeletedUserCannotLogIn_UntilRevoked()
    {
        var client = await _factory.CreateAuthorizedClientAsync();
        // roleId 0 is accepted when creating a user.
        var userId = (await JsonAsync(await client.PostAsJsonAsync("/api/User", new { username = "dave", passwordHash = "pw", roleId = 0 }))).GetProperty("userId").GetInt32();

        // Deletion is soft: the user can no longer log in but still appears in the showDeleted
        // listing, and the revoke route restores login with the original password.
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/User/{userId}")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await LoginAsync(client, "dave", "pw")).StatusCode);
        var deleted = await JsonAsync(await client.GetAsync("/api/User/paged?pageNumber=1&pageSize=10&showDeleted=true"));
        Assert.Contains(deleted.GetProperty("users").EnumerateArray(), u => u.GetProperty("id").GetInt32() == userId);

        Assert.Equal(HttpStatusCode.OK, (await client.PutAsync($"/api/User/{userId}/revoke", null)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await LoginAsync(client, "dave", "pw")).StatusCode);
        // 9999 is taken as an id that no test creates.
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync("/api/User/9999")).StatusCode);
    }
}
