/*
 * Payroll payout operations for one month: a paged staff list, and for a single staff member a
 * detail view, a calculation and a payout. The last three all answer the same detail model.
 */
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures
{
    public interface ISalaryPayoutService
    {
        Task<Result<PagingResponse<SalaryPayoutListRowResponseModel>>> GetListPaginatedAsync(SalaryPayoutListRequestModel request);
        Task<Result<SalaryPayoutDetailResponseModel>> GetDetailAsync(SalaryPayoutStaffRequestModel request);
        Task<Result<SalaryPayoutDetailResponseModel>> CalculateAsync(SalaryPayoutStaffRequestModel request);
        Task<Result<SalaryPayoutDetailResponseModel>> PayOutAsync(SalaryPayoutStaffRequestModel request);
    }
}
