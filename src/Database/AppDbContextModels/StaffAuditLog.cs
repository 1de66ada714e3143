/*
 * Entity row recording one changed field for a staff member, with its old and new values kept as
 * strings.
 */
namespace Database.AppDbContextModels;

public partial class StaffAuditLog
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public string FieldChanged { get; set; } = null!;
    public string OldValue { get; set; } = null!;
    public string NewValue { get; set; } = null!;
    public DateTime ChangedAt { get; set; }
    public int? ChangedBy { get; set; }
}
