/*
 * Totals of the amounts that one SettleForPayrollAsync call marked as settled.
 */
namespace Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures
{
    public class StaffBenefitDeductionSettleResponseModel
    {
        public decimal TotalBenefitsSettled { get; set; }
        public decimal TotalDeductionsSettled { get; set; }
    }
}
