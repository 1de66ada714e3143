using Database.AppDbContextModels;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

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

    public async Task<(HttpStatusCode Status, JsonElement Body)> Post(string url, object? body)
    {
        var response = await CreateClient().PostAsJsonAsync(url, body);
        var text = await response.Content.ReadAsStringAsync();
        return (response.StatusCode, text.Length == 0 ? default : JsonDocument.Parse(text).RootElement);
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
