/*
 * HTTP endpoints for accounts receivable records. Each action is a POST that leaves its bound body
 * parameter unused, reads its input through BaseController's GetData<T>, and hands it to
 * IAccountsReceivableService. Each action then returns what Execute builds from the service's
 * Result. The controller keeps no state apart from the injected service, and settings reach the
 * base class through IOptionsMonitor. GetById and Delete read a long, which matches the long key
 * of AccountsReceivable.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Shared.Base;
using Shared.Models;

namespace Domain.Features.ExpenseFeatures.AccountsReceivableFeatures
{
    public class AccountsReceivableController : BaseController
    {
        private readonly IAccountsReceivableService _accountsReceivableService;

        /// <summary>
        /// The settings go to BaseController; the service instance comes from the scoped
        /// registration in Program.cs.
        /// </summary>
        public AccountsReceivableController(
            IOptionsMonitor<CustomSettingModel> setting,
            IAccountsReceivableService accountsReceivableService
            ) : base(setting)
        {
            _accountsReceivableService = accountsReceivableService;
        }

        #region GetListAsync
        [HttpPost("GetList")]
        public async Task<IActionResult> GetListAsync([FromBody] object request)
        {
            // The payload is the bare search text, or nothing for every record.
            var searchTerm = GetData<string?>();
            var result = await _accountsReceivableService.GetListAsync(searchTerm);
            return Execute(result);
        }
        #endregion

        #region GetAllPaginatedAsync
        [HttpPost("getAllPaginated")]
        public async Task<IActionResult> GetAllPaginatedAsync([FromBody] object request)
        {
            // Unlike GetList, this action reads a whole list request model rather than bare text.
            var listRequest = GetData<AccountsReceivableListRequestModel>();
            var result = await _accountsReceivableService.GetPagination(listRequest);
            return Execute(result);
        }
        #endregion

        #region GetByIdAsync
        [HttpPost("GetById")]
        public async Task<IActionResult> GetByIdAsync([FromBody] object request)
        {
            // GetById and Delete expect the payload to hold a bare id.
            var id = GetData<long>();
            var result = await _accountsReceivableService.GetByIdAsync(id);
            return Execute(result);
        }
        #endregion

        #region CreateAsync
        [HttpPost("Create")]
        public async Task<IActionResult> CreateAsync([FromBody] object request)
        {
            // Create and Update both read AccountsReceivableRequestModel, so the two share one
            // payload shape.
            var requestModel = GetData<AccountsReceivableRequestModel>();
            var result = await _accountsReceivableService.CreateAsync(requestModel);
            return Execute(result);
        }
        #endregion

        #region UpdateAsync
        [HttpPost("Update")]
        public async Task<IActionResult> UpdateAsync([FromBody] object request)
        {
            var requestModel = GetData<AccountsReceivableRequestModel>();
            var result = await _accountsReceivableService.UpdateAsync(requestModel);
            return Execute(result);
        }
        #endregion

        #region DeleteAsync
        [HttpPost("Delete")]
        public async Task<IActionResult> DeleteAsync([FromBody] object request)
        {
            var id = GetData<long>();
            var result = await _accountsReceivableService.DeleteAsync(id);
            return Execute(result);
        }
        #endregion
    }
}
