namespace Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures
{
    public interface IStaffBenefitDeductionService
    {
        /// <summary>
        /// Marks the listed unsettled benefit and deduction rows of the staff member as settled by
        /// the payroll, and answers the sums of the amounts settled.
        /// </summary>
        Task<Result<StaffBenefitDeductionSettleResponseModel>> SettleForPayrollAsync(int staffId, int payrollId, List<int> benefitIds, List<int> deductionIds);
    }
}
