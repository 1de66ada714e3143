/*
 * Entity row for a login account with a PasswordHash, a nullable IsActive flag and DelFlg.
 */
namespace Database.AppDbContextModels;

public partial class User
{
    public int Id { get; set; }
    public string Username { get; set; } = null!;
    public string PasswordHash { get; set; } = null!;
    public bool? IsActive { get; set; }
    public bool DelFlg { get; set; }
}
