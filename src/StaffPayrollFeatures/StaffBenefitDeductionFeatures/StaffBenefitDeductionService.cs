using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures
{
    public class StaffBenefitDeductionService : IStaffBenefitDeductionService
    {
        private readonly AppDbContext _context;

        public StaffBenefitDeductionService(AppDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Runs on the caller's context, so it joins PayOutAsync's open transaction. Only rows
        /// still unsettled are counted, so a row settled or deleted in between lowers the totals
        /// and the caller's reconciliation catches it.
        /// </summary>
        public async Task<Result<StaffBenefitDeductionSettleResponseModel>> SettleForPayrollAsync(int staffId, int payrollId, List<int> benefitIds, List<int> deductionIds)
        {
            var benefits = await _context.StaffBenefits
                .Where(x => x.StaffId == staffId && benefitIds.Contains(x.Id) && !x.IsSettled && !x.DelFg)
                .ToListAsync();
            foreach (var benefit in benefits)
            {
                benefit.IsSettled = true;
                benefit.PayrollId = payrollId;
            }

            var deductions = await _context.StaffDeductions
                .Where(x => x.StaffId == staffId && deductionIds.Contains(x.Id) && !x.IsSettled && !x.DelFg)
                .ToListAsync();
            foreach (var deduction in deductions)
            {
                deduction.IsSettled = true;
                deduction.PayrollId = payrollId;
            }

            await _context.SaveChangesAsync();

            return Result<StaffBenefitDeductionSettleResponseModel>.Success(new StaffBenefitDeductionSettleResponseModel
            {
                TotalBenefitsSettled = benefits.Sum(x => x.Amount),
                TotalDeductionsSettled = deductions.Sum(x => x.Amount)
            });
        }
    }
}
