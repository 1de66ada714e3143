/*
 * Entity row for a staff member's position and base salary from EffectiveStartDate.
 * EffectiveEndDate is nullable, so a row may have no end date, and CreatedBy is required here,
 * unlike on ProductUnit.
 */
namespace Database.AppDbContextModels;

public partial class StaffJobHistory
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public string Position { get; set; } = null!;
    public decimal BaseSalary { get; set; }
    public DateOnly EffectiveStartDate { get; set; }
    public DateOnly? EffectiveEndDate { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
