/*
 * Exposes pricing-term master data over HTTP, and every action is a POST under its own route
 * segment. Each action accepts the body as an untyped object and obtains its typed input through
 * the base controller's GetData. It hands that input to the pricing-term service and passes the
 * service's Result to Execute, which builds the response. The controller keeps no state besides
 * the injected service, so any validation or persistence rules lie beyond this class.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.PricingTermFeatures
{
    public class PricingTermController : BaseController
    {
        private readonly IPricingTermService _pricingTermService;

        /// <summary>
        /// The settings monitor only goes to the base constructor; this class keeps just the
        /// service.
        /// </summary>
        public PricingTermController(
            IOptionsMonitor<CustomSettingModel> setting,
            IPricingTermService pricingTermService
            ) : base(setting)
        {
            _pricingTermService = pricingTermService;
        }

        #region CreatePricingTermAsync
        [HttpPost("Create")]
        public async Task<IActionResult> CreatePricingTermAsync([FromBody] object request)
        {
            // Create and Update read the same request model; the service's two methods, not the
            // input shape, decide which operation happens.
            var requestModel = GetData<PricingTermRequestModel>();
            var result = await _pricingTermService.CreatePricingTermAsync(requestModel);
            return Execute(result);
        }
        #endregion

        #region UpdatePricingTermAsync
        [HttpPost("Update")]
        public async Task<IActionResult> UpdatePricingTermAsync([FromBody] object request)
        {
            var requestModel = GetData<PricingTermRequestModel>();
            var result = await _pricingTermService.UpdatePricingTermAsync(requestModel);
            return Execute(result);
        }
        #endregion

        #region GetPricingTermByIdAsync
        [HttpPost("GetById")]
        public async Task<IActionResult> GetPricingTermByIdAsync([FromBody] object request)
        {
            // GetById and Delete read the body as a bare int id rather than as a model object.
            var id = GetData<int>();
            var result = await _pricingTermService.GetPricingTermByIdAsync(id);
            return Execute(result);
        }
        #endregion

        #region GetAllPricingTermsAsync
        [HttpPost("GetAll")]
        public async Task<IActionResult> GetAllPricingTermsAsync([FromBody] object request)
        {
            // GetAll passes no input to the service, so nothing from the body reaches this call.
            var result = await _pricingTermService.GetAllPricingTermsAsync();
            return Execute(result);
        }
        #endregion

        #region GetAllPricingTermsPaginatedAsync
        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllPricingTermsPaginatedAsync([FromBody] object request)
        {
            // The list request carries the search keyword, the deleted-row flag and the paging
            // settings together to GetPagination. ASP.NET routing matches route text
            // case-insensitively by default, so the lower-case route segment still resolves.
            var listRequest = GetData<PricingTermListRequestModel>();
            var result = await _pricingTermService.GetPagination(listRequest);
            return Execute(result);
        }
        #endregion

        #region DeletePricingTermAsync
        [HttpPost("Delete")]
        public async Task<IActionResult> DeletePricingTermAsync([FromBody] object request)
        {
            var id = GetData<int>();
            var result = await _pricingTermService.DeletePricingTermAsync(id);
            return Execute(result);
        }
        #endregion
    }
}
