/*
 * Checks a username and password against the Users table; on success it stores a new refresh token
 * row and returns that token with an access token. The checks run in order (user lookup, password
 * hash, then active flag), and the first one that fails sets the message.
 */
using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading.Tasks;

namespace Domain.Features.AuthFeatures
{
    public class AuthService : IAuthService
    {
        private readonly AppDbContext _context;

        public AuthService(AppDbContext context)
        {
            _context = context;
        }

        public async Task<LoginResponseModel> LoginAsync(LoginRequestModel request)
        {
            // Rows with DelFlg set are skipped, so such a user gets the invalid username result.
            var user = await _context.Users
                .FirstOrDefaultAsync(u => u.Username == request.Username && !u.DelFlg);

            if (user == null)
                return new LoginResponseModel { IsSuccess = false, Message = "Invalid username." };

            // BCrypt.Verify hashes the given password with the salt held inside PasswordHash and
            // compares the two.
            if (!BCrypt.Net.BCrypt.Verify(request.Password, user.PasswordHash))
                return new LoginResponseModel { IsSuccess = false, Message = "Wrong password." };

            // The active flag is checked only after the password has matched.
            if (user.IsActive == false)
                return new LoginResponseModel { IsSuccess = false, Message = "Account is deactivated." };

            string dummyJwtToken = "dummy-jwt-token-xyz";
            string dummyRefreshToken = Guid.NewGuid().ToString();

            // Each successful login adds a new row that expires seven days after UtcNow; the
            // user's earlier token rows are not touched here.
            var refreshTokenEntry = new RefreshToken
            {
                UserId = user.Id,
                Token = dummyRefreshToken,
                ExpiresAt = DateTime.UtcNow.AddDays(7),
                DelFlg = false
            };
            _context.RefreshTokens.Add(refreshTokenEntry);
            // The row is saved before the response is built, so a refresh token is returned only
            // once it is stored.
            await _context.SaveChangesAsync();

            return new LoginResponseModel
            {
                IsSuccess = true,
                Message = "Login successful.",
                Token = dummyJwtToken,
                RefreshToken = dummyRefreshToken
            };
        }
    }
}
