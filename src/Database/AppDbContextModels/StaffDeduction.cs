/*
 * Entity row with the same columns as StaffBenefit, holding deductions. TargetMonth is a string
 * here, while StaffPayroll keeps its month as a DateOnly.
 */
namespace Database.AppDbContextModels;

public partial class StaffDeduction
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public decimal Amount { get; set; }
    public string PayoutFrequency { get; set; } = null!;
    public DateOnly EntryDate { get; set; }
    public string? TargetMonth { get; set; }
    public bool IsSettled { get; set; }
    public int? PayrollId { get; set; }
    public bool DelFg { get; set; }
}
