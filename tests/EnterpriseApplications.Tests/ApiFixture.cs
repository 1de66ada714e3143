using Database.AppDbContextModels;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EnterpriseApplications.Tests;

/// <summary>
/// The real program on the enterprise_test database, emptied once per test class.
/// </summary>
public class ApiFixture : WebApplicationFactory<Program>
{
    public ApiFixture()
    {
        using var scope = Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        db.Database.EnsureDeleted();
        db.Database.EnsureCreated();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:DefaultConnection",
            Environment.GetEnvironmentVariable("TEST_DB")
            ?? "Host=localhost;Database=enterprise_test;Username=enterprise;Password=enterprise");
    }

    // Null fields are left out of the body, as a client that does not send them.
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    public async Task<(HttpStatusCode Status, JsonElement Body)> Post(string url, object? body)
    {
        var response = await CreateClient().PostAsJsonAsync(url, body, Json);
        var text = await response.Content.ReadAsStringAsync();
        return (response.StatusCode, text.Length == 0 ? default : JsonDocument.Parse(text).RootElement);
    }

    /// <summary>
    /// Posts, checks for 200 and answers the result's data.
    /// </summary>
    public async Task<JsonElement> Ok(string url, object? body)
    {
        var (status, json) = await Post(url, body);
        Assert.True(status == HttpStatusCode.OK, $"{url}: {status} {json}");
        return json.GetProperty("data");
    }

    /// <summary>
    /// Posts, checks the status and answers the result's message.
    /// </summary>
    public async Task<string?> Fails(HttpStatusCode expected, string url, object? body)
    {
        var (status, json) = await Post(url, body);
        Assert.Equal(expected, status);
        return json.GetProperty("message").GetString();
    }

    public async Task<int> CreateStaff(string name, string? joinDate = null, decimal baseSalary = 300000, string? emergencyPhone = null)
    {
        await Ok("api/Staff/Create", new
        {
            name, gender = "Male", nrc = "12/YAGANA(N)123456", position = "Clerk", phone = "+95 9 123 456 789",
            address = "Yangon", joinDate, baseSalary, emergencyContactName = emergencyPhone == null ? null : "Daw Mya",
            emergencyContactPhone = emergencyPhone
        });
        return Query(db => db.Staff.Where(x => x.Name == name).Max(x => x.Id));
    }

    /// <summary>
    /// Saves rows that no endpoint creates (users, products, settings, advances) straight
    /// through the program's own context.
    /// </summary>
    public void Seed(params object[] rows)
    {
        using var scope = Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        db.AddRange(rows);
        db.SaveChanges();
    }

    public T Query<T>(Func<AppDbContext, T> read)
    {
        using var scope = Services.CreateScope();
        return read(scope.ServiceProvider.GetRequiredService<AppDbContext>());
    }
}
