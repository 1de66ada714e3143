/*
 * HTTP endpoints for product units. Each action is a POST that leaves its bound body object
 * unused, reads its input with GetData<T>, and returns what Execute builds from the service's
 * Result. Ids are read as int, which matches ProductUnit's key, whereas the accounts receivable
 * controller reads long. GetAll and GetDropdownList read no payload at all, and Program.cs allows
 * an empty body so that these calls can bind.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.ProductUnitFeatures
{
    public class ProductUnitController : BaseController
    {
        private readonly IProductUnitService _productUnitService;

        /// <summary>
        /// The settings go to BaseController; the service comes from the scoped registration in
        /// Program.cs, so it shares the request's AppDbContext.
        /// </summary>
        public ProductUnitController(
            IOptionsMonitor<CustomSettingModel> setting,
            IProductUnitService productUnitService
            ) : base(setting)
        {
            _productUnitService = productUnitService;
        }

        #region CreateUnitAsync
        [HttpPost("Create")]
        public async Task<IActionResult> CreateUnitAsync([FromBody] object request)
        {
            // Create and Update read the same ProductUnitRequestModel; Id is part of it, so Update
            // finds its row from the payload.
            var requestModel = GetData<ProductUnitRequestModel>();
            var result = await _productUnitService.CreateUnitAsync(requestModel);
            return Execute(result);
        }
        #endregion

        #region UpdateUnitAsync
        [HttpPost("Update")]
        public async Task<IActionResult> UpdateUnitAsync([FromBody] object request)
        {
            var requestModel = GetData<ProductUnitRequestModel>();
            var result = await _productUnitService.UpdateUnitAsync(requestModel);
            return Execute(result);
        }
        #endregion

        #region GetUnitByIdAsync
        [HttpPost("GetById")]
        public async Task<IActionResult> GetUnitByIdAsync([FromBody] object request)
        {
            // GetById and Delete both read an int, the key type of ProductUnit.
            var id = GetData<int>();
            var result = await _productUnitService.GetUnitByIdAsync(id);
            return Execute(result);
        }
        #endregion

        #region GetAllUnitsAsync
        [HttpPost("GetAll")]
        public async Task<IActionResult> GetAllUnitsAsync([FromBody] object request)
        {
            // No payload is read, so the request parameter may be null;
            // AllowEmptyInputInBodyModelBinding in Program.cs is what lets an empty body reach
            // this action.
            var result = await _productUnitService.GetAllUnitsAsync();
            return Execute(result);
        }
        #endregion

        #region GetAllUnitsPaginatedAsync
        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllUnitsPaginatedAsync([FromBody] object request)
        {
            // The list request brings both IncludeDeleted and the page setting in one payload.
            var listRequest = GetData<ProductUnitListRequestModel>();
            var result = await _productUnitService.GetPagination(listRequest);
            return Execute(result);
        }
        #endregion

        #region DeleteUnitAsync
        [HttpPost("Delete")]
        public async Task<IActionResult> DeleteUnitAsync([FromBody] object request)
        {
            var id = GetData<int>();
            var result = await _productUnitService.DeleteUnitAsync(id);
            return Execute(result);
        }
        #endregion

        #region GetUnitDropdownListAsync
        [HttpPost("GetDropdownList")]
        public async Task<IActionResult> GetUnitDropdownListAsync([FromBody] object request)
        {
            // Like GetAll, this action reads no payload.
            var result = await _productUnitService.GetUnitDropdownListAsync();
            return Execute(result);
        }
        #endregion

        #region GetUnitDropdownListByTypeAsync
        [HttpPost("GetDropdownListByType")]
        public async Task<IActionResult> GetUnitDropdownListByTypeAsync([FromBody] object request)
        {
            // The payload is the bare type string.
            var type = GetData<string>();
            var result = await _productUnitService.GetUnitDropdownListByTypeAsync(type);
            return Execute(result);
        }
        #endregion
    }
}
