/*
 * Contract for expense records: create, update, delete and lookup by int Id, plus a paged list.
 * Each operation returns its value wrapped in Result, the same pattern used by the accounts
 * receivable service.
 */
using Shared;
using Shared.Models;
using System.Threading.Tasks;
using Database.AppDbContextModels;

namespace Domain.Features.ExpenseFeatures.ExpenseRecordFeatures
{
    public interface IExpenseRecordService
    {
        Task<Result<ExpenseRecordResponseModel>> CreateExpenseRecordAsync(ExpenseRecordRequestModel request);
        Task<Result<ExpenseRecordResponseModel>> UpdateExpenseRecordAsync(ExpenseRecordRequestModel request);
        Task<Result<ExpenseRecordResponseModel>> DeleteExpenseRecordAsync(int id);
        Task<Result<ExpenseRecordResponseModel>> GetExpenseRecordByIdAsync(int id);
        Task<Result<PagingResponse<ExpenseRecordResponseModel>>> GetPagination(ExpenseRecordListRequestModel request);
    }
}
