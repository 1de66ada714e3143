/*
 * Attendance operations: a paged weekly grid, per-staff monthly payroll totals, marking many days
 * in one call with a result for each entry, and one staff member's detail for a payroll month.
 */
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures
{
    public interface IStaffAttendanceService
    {
        Task<Result<PagingResponse<StaffAttendanceGridRowResponseModel>>> GetWeeklyGridAsync(StaffAttendanceGridRequestModel request);
        Task<Result<List<StaffAttendanceMonthlyPayrollRowResponseModel>>> GetMonthlyPayrollAsync(StaffAttendanceMonthlyPayrollRequestModel request);
        Task<Result<StaffAttendanceMarkBatchResponseModel>> MarkAttendanceBatchAsync(StaffAttendanceMarkBatchRequestModel request);
        Task<Result<StaffAttendanceDetailResponseModel>> GetStaffDetailAsync(StaffAttendanceDetailRequestModel request);
    }
}
