/*
 * Exposes the staff attendance service over POST routes under api/StaffAttendance. Every action
 * ignores its bound object parameter and reads the body through GetData into the matching request
 * model. It passes that model to one service method and lets Execute turn the Result into 200,
 * 400, 404 or 409.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures
{
    public class StaffAttendanceController : BaseController
    {
        private readonly IStaffAttendanceService _staffAttendanceService;

        public StaffAttendanceController(
            IOptionsMonitor<CustomSettingModel> setting,
            IStaffAttendanceService staffAttendanceService
            ) : base(setting)
        {
            _staffAttendanceService = staffAttendanceService;
        }

        #region GetWeeklyGridAsync
        [HttpPost("GetWeeklyGrid")]
        public async Task<IActionResult> GetWeeklyGridAsync([FromBody] object request)
        {
            // The grid request carries both a week range and a payroll year and month.
            var requestModel = GetData<StaffAttendanceGridRequestModel>();
            var result = await _staffAttendanceService.GetWeeklyGridAsync(requestModel);
            return Execute(result);
        }
        #endregion

        #region GetMonthlyPayrollAsync
        [HttpPost("GetMonthlyPayroll")]
        public async Task<IActionResult> GetMonthlyPayrollAsync([FromBody] object request)
        {
            var requestModel = GetData<StaffAttendanceMonthlyPayrollRequestModel>();
            // Answers a plain list, not a page, for the given Year and Month.
            var result = await _staffAttendanceService.GetMonthlyPayrollAsync(requestModel);
            return Execute(result);
        }
        #endregion

        #region MarkAttendanceBatchAsync
        [HttpPost("MarkAttendanceBatch")]
        public async Task<IActionResult> MarkAttendanceBatchAsync([FromBody] object request)
        {
            // One call marks many entries, and the response lists a result for each entry along
            // with success and failure counts.
            var requestModel = GetData<StaffAttendanceMarkBatchRequestModel>();
            var result = await _staffAttendanceService.MarkAttendanceBatchAsync(requestModel);
            return Execute(result);
        }
        #endregion

        #region GetStaffDetailAsync
        [HttpPost("GetStaffDetail")]
        public async Task<IActionResult> GetStaffDetailAsync([FromBody] object request)
        {
            // A StaffId with a payroll year and month selects one staff member's days.
            var requestModel = GetData<StaffAttendanceDetailRequestModel>();
            var result = await _staffAttendanceService.GetStaffDetailAsync(requestModel);
            return Execute(result);
        }
        #endregion
    }
}
