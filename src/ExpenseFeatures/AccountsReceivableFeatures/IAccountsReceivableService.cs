/*
 * Contract for the accounts receivable service: a searchable full list, a paged list, lookup by
 * long Id, and create, update and delete, each returning its value wrapped in Result.
 */
using Shared;
using Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Domain.Features.ExpenseFeatures.AccountsReceivableFeatures
{
    public interface IAccountsReceivableService
    {
        /// <summary>
        /// A null or blank search term returns every row that is not flagged deleted.
        /// </summary>
        Task<Result<List<AccountsReceivableResponseModel>>> GetListAsync(string? searchTerm = null);
        Task<Result<PagingResponse<AccountsReceivableResponseModel>>> GetPagination(AccountsReceivableListRequestModel request);
        Task<Result<AccountsReceivableResponseModel>> GetByIdAsync(long id);
        Task<Result<AccountsReceivableResponseModel>> CreateAsync(AccountsReceivableRequestModel request);
        Task<Result<AccountsReceivableResponseModel>> UpdateAsync(AccountsReceivableRequestModel request);
        Task<Result<AccountsReceivableResponseModel>> DeleteAsync(long id);
    }
}
