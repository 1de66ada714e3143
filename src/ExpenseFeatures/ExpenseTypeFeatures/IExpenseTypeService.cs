/*
 * Contract for expense types, shaped like the accounts receivable service: a list with an optional
 * search term, a paged list, lookup by long Id, and create, update and delete, each returning its
 * value wrapped in Result.
 */
using Shared;
using Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Domain.Features.ExpenseFeatures.ExpenseTypeFeatures
{
    public interface IExpenseTypeService
    {
        Task<Result<List<ExpenseTypeResponseModel>>> GetListAsync(string? searchTerm = null);
        Task<Result<PagingResponse<ExpenseTypeResponseModel>>> GetPagination(ExpenseTypeListRequestModel request);
        Task<Result<ExpenseTypeResponseModel>> GetByIdAsync(long id);
        Task<Result<ExpenseTypeResponseModel>> CreateAsync(ExpenseTypeRequestModel request);
        Task<Result<ExpenseTypeResponseModel>> UpdateAsync(ExpenseTypeRequestModel request);
        Task<Result<ExpenseTypeResponseModel>> DeleteAsync(long id);
    }
}
