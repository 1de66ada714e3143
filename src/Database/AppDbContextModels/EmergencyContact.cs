/*
 * Entity row for one emergency contact, linked to a staff member only by the integer StaffId,
 * since the class has no navigation property.
 */
namespace Database.AppDbContextModels;

public partial class EmergencyContact
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public string ContactName { get; set; } = null!;
    public string Phone { get; set; } = null!;
    public string? Relationship { get; set; }
    public string? Address { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedAt { get; set; }
}
