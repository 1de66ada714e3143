/*
 * Entity row recording one repayment Amount, linking an advance and a payroll by their integer
 * ids.
 */
namespace Database.AppDbContextModels;

public partial class StaffAdvanceRepayment
{
    public int Id { get; set; }
    public int AdvanceId { get; set; }
    public int PayrollId { get; set; }
    public decimal Amount { get; set; }
    public DateOnly RepaymentDate { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
}
