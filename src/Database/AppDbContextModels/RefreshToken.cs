/*
 * Entity row holding one refresh token for a user, with an expiry time and DelFlg.
 */
namespace Database.AppDbContextModels;

public partial class RefreshToken
{
    public int Id { get; set; }
    public int UserId { get; set; }
    public string Token { get; set; } = null!;
    public DateTime ExpiresAt { get; set; }
    public bool DelFlg { get; set; }
}
