using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using AttendanceManagement.Infrastructure;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace AttendanceManagement.Tests;

/// <summary>
/// Starts the API in memory on a fresh SQLite file; one instance per test class (IClassFixture).
/// </summary>
public class ApiFactory : WebApplicationFactory<Program>
{
    private readonly string _dbPath = Path.Combine(Path.GetTempPath(), $"attendance-test-{Guid.NewGuid():N}.db");

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:DefaultConnection", $"Data Source={_dbPath};Pooling=False");
    }

    /// <summary>Registers a new user, logs in and returns a client that sends its token.</summary>
    public async Task<HttpClient> CreateAuthorizedClientAsync(string? username = null)
    {
        username ??= "user" + Guid.NewGuid().ToString("N")[..8];
        var client = CreateClient();
        (await client.PostAsJsonAsync("/api/Auth/register", new { Username = username, PasswordHash = "secret" })).EnsureSuccessStatusCode();
        var login = await client.PostAsJsonAsync("/api/Auth/login", new { Username = username, PasswordHash = "secret" });
        var token = (await login.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("accessToken").GetString();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    /// <summary>Asserts a 200 and reads the JSON body.</summary>
    public static async Task<JsonElement> JsonAsync(HttpResponseMessage response)
    {
        Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    /// <summary>Runs an action on the API's own database context.</summary>
    public async Task WithDbAsync(Func<AppDbContext, Task> action)
    {
        using var scope = Services.CreateScope();
        await action(scope.ServiceProvider.GetRequiredService<AppDbContext>());
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        File.Delete(_dbPath);
    }
}
