/*
 * Exposes the staff service over POST routes under api/Staff. Actions ignore their bound object
 * parameter, read the body through GetData, call one service method and let Execute map the Result
 * to an HTTP status. GetAll never reads the body.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.StaffPayrollFeatures.StaffFeatures
{
    public class StaffController : BaseController
    {
        private readonly IStaffService _staffService;

        public StaffController(
            IOptionsMonitor<CustomSettingModel> setting,
            IStaffService staffService
            ) : base(setting)
        {
            _staffService = staffService;
        }

        #region CreateAsync
        [HttpPost("Create")]
        public async Task<IActionResult> CreateAsync([FromBody] object request)
        {
            // Create and Update share StaffRequestModel; the two differ only in the service method
            // they call.
            var requestModel = GetData<StaffRequestModel>();
            var result = await _staffService.CreateAsync(requestModel);
            return Execute(result);
        }
        #endregion

        #region UpdateAsync
        [HttpPost("Update")]
        public async Task<IActionResult> UpdateAsync([FromBody] object request)
        {
            var requestModel = GetData<StaffRequestModel>();
            var result = await _staffService.UpdateAsync(requestModel);
            return Execute(result);
        }
        #endregion

        #region GetByIdAsync
        [HttpPost("GetById")]
        public async Task<IActionResult> GetByIdAsync([FromBody] object request)
        {
            // The body is a bare JSON number, so a body of 7 becomes id 7. With
            // JsonSerializerOptions.Web the string "7" is also read as 7.
            var id = GetData<int>();
            var result = await _staffService.GetByIdAsync(id);
            return Execute(result);
        }
        #endregion

        #region GetAllAsync
        [HttpPost("GetAll")]
        public async Task<IActionResult> GetAllAsync([FromBody] object request)
        {
            // The body is bound but not read.
            var result = await _staffService.GetAllAsync();
            return Execute(result);
        }
        #endregion

        #region GetAllPaginatedAsync
        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllPaginatedAsync([FromBody] object request)
        {
            var listRequest = GetData<StaffListRequestModel>();
            // Calls GetPagination. The list request's PageSetting defaults to page 1 with 10 rows
            // when the client omits it.
            var result = await _staffService.GetPagination(listRequest);
            return Execute(result);
        }
        #endregion

        #region DeleteAsync
        [HttpPost("Delete")]
        public async Task<IActionResult> DeleteAsync([FromBody] object request)
        {
            // Read as a bare number, like GetById.
            var id = GetData<int>();
            var result = await _staffService.DeleteAsync(id);
            return Execute(result);
        }
        #endregion
    }
}
