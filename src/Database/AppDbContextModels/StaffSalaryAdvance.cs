/*
 * Entity row for a salary advance, tracking RemainingAmount and MonthlyRepaymentAmount;
 * StaffAdvanceRepayment rows point to it through AdvanceId.
 */
namespace Database.AppDbContextModels;

public partial class StaffSalaryAdvance
{
    public int Id { get; set; }
    public int StaffId { get; set; }
    public decimal MonthlyRepaymentAmount { get; set; }
    public decimal RemainingAmount { get; set; }
    public bool IsSettled { get; set; }
    public bool DelFg { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
