/*
 * Exposes the salary payout service over POST routes under api/SalaryPayout. Each action ignores
 * its bound object and reads the body through GetData as the request model it needs. It then calls
 * one service method and lets Execute choose the HTTP status from the Result's Type.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures
{
    public class SalaryPayoutController : BaseController
    {
        private readonly ISalaryPayoutService _salaryPayoutService;

        public SalaryPayoutController(
            IOptionsMonitor<CustomSettingModel> setting,
            ISalaryPayoutService salaryPayoutService
            ) : base(setting)
        {
            _salaryPayoutService = salaryPayoutService;
        }

        #region GetListPaginatedAsync
        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetListPaginatedAsync([FromBody] object request)
        {
            // The request carries Year, Month and an optional PageSetting. This route name is
            // lower camel case, unlike the other three, though routing matches it
            // case-insensitively.
            var listRequest = GetData<SalaryPayoutListRequestModel>();
            var result = await _salaryPayoutService.GetListPaginatedAsync(listRequest);
            return Execute(result);
        }
        #endregion

        #region GetDetailAsync
        [HttpPost("GetDetail")]
        public async Task<IActionResult> GetDetailAsync([FromBody] object request)
        {
            // GetDetail, Calculate and PayOut all take the same StaffId, Year and Month body and
            // answer the same detail model.
            var requestModel = GetData<SalaryPayoutStaffRequestModel>();
            var result = await _salaryPayoutService.GetDetailAsync(requestModel);
            return Execute(result);
        }
        #endregion

        #region CalculateAsync
        [HttpPost("Calculate")]
        public async Task<IActionResult> CalculateAsync([FromBody] object request)
        {
            var requestModel = GetData<SalaryPayoutStaffRequestModel>();
            var result = await _salaryPayoutService.CalculateAsync(requestModel);
            return Execute(result);
        }
        #endregion

        #region PayOutAsync
        [HttpPost("PayOut")]
        public async Task<IActionResult> PayOutAsync([FromBody] object request)
        {
            var requestModel = GetData<SalaryPayoutStaffRequestModel>();
            var result = await _salaryPayoutService.PayOutAsync(requestModel);
            return Execute(result);
        }
        #endregion
    }
}
