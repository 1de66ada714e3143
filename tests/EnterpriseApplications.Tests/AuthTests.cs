/*
 * Checks the login endpoint against two users seeded straight into the database, one active and
 * one deactivated, both sharing a BCrypt hash of the same password. A successful login must answer
 * the fixed token string and a refresh token stored for that user. Each refused case must answer
 * 400 with its own message.
 */
using Database.AppDbContextModels;
using System.Net;

namespace EnterpriseApplications.Tests;

public class AuthTests : IClassFixture<ApiFixture>
{
    private readonly ApiFixture _api;

    public AuthTests(ApiFixture api)
    {
        _api = api;
        // xUnit runs the constructor for every test, but the database is emptied only once per
        // class, so users are seeded only when none exist yet.
        if (!_api.Query(db => db.Users.Any()))
        {
            var hash = BCrypt.Net.BCrypt.HashPassword("secret");
            _api.Seed(new User { Username = "admin", PasswordHash = hash, IsActive = true },
                new User { Username = "left", PasswordHash = hash, IsActive = false });
        }
    }

    [Fact]
    public async Task Login_ReturnsTokensAndStoresRefreshToken()
    {
        var (status, body) = await _api.Post("api/Auth/login", new { username = "admin", password = "secret" });

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.True(body.GetProperty("isSuccess").GetBoolean());
        Assert.Equal("Login successful.", body.GetProperty("message").GetString());
        Assert.Equal("dummy-jwt-token-xyz", body.GetProperty("token").GetString());
        var refreshToken = body.GetProperty("refreshToken").GetString();
        // The refresh token from the response must be saved against the admin user's id, not
        // merely returned.
        Assert.True(_api.Query(db => db.RefreshTokens.Any(x => x.Token == refreshToken && x.UserId == db.Users.Single(u => u.Username == "admin").Id)));
    }

    [Theory]
    [InlineData("admin", "wrong", "Wrong password.")]
    [InlineData("nobody", "secret", "Invalid username.")]
    [InlineData("left", "secret", "Account is deactivated.")]
    [InlineData("", "secret", "Username is required.")]
    public async Task Login_Refused(string username, string password, string message)
    {
        var (status, body) = await _api.Post("api/Auth/login", new { username, password });

        Assert.Equal(HttpStatusCode.BadRequest, status);
        // The message is matched anywhere in the raw body rather than in one named field.
        Assert.Contains(message, body.GetRawText());
    }
}
