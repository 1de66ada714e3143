/*
 * Contract for staff records: reads come from the shared read-service base, and create, update and
 * delete each return a wrapped staff result.
 */
using Shared.Base;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffFeatures
{
    public interface IStaffService : IBaseReadService<StaffResponseModel, StaffListRequestModel>
    {
        Task<Result<StaffResponseModel>> CreateAsync(StaffRequestModel request);

        Task<Result<StaffResponseModel>> UpdateAsync(StaffRequestModel request);

        Task<Result<StaffResponseModel>> DeleteAsync(int id);
    }
}
