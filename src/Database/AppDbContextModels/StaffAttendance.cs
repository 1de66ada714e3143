/*
 * Entity row for one staff member's attendance on a date, with a free-text Status string and a
 * required SupervisorId.
 */
namespace Database.AppDbContextModels;

public partial class StaffAttendance
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public DateOnly AttendanceDate { get; set; }
    public string Status { get; set; } = null!;
    public int SupervisorId { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
