/*
 * Contract for RmAdjustment records: list, paged list, lookup, create and update, and a delete
 * that returns a bool. It also covers a lookup of purchase receipts and replacement entries, which
 * are created with their own request model and listed by adjustment Id.
 */
using Shared;
using Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Domain.Features.InventoryFeatures.RmAdjustmentFeatures
{
    public interface IRmAdjustmentService
    {
        Task<Result<List<RmAdjustmentResponseModel>>> GetListAsync(string? searchTerm);
        Task<Result<PagingResponse<RmAdjustmentResponseModel>>> GetPagination(RmAdjustmentListRequestModel request);
        Task<Result<RmAdjustmentResponseModel>> GetByIdAsync(int id);
        Task<Result<RmAdjustmentResponseModel>> CreateAsync(RmAdjustmentRequestModel request);
        Task<Result<RmAdjustmentResponseModel>> UpdateAsync(RmAdjustmentRequestModel request);
        Task<Result<bool>> DeleteAsync(int id);
        Task<Result<List<RmPurchaseReceiptLookupResponseModel>>> GetPurchaseReceiptLookupAsync();
        Task<Result<RmAdjustmentResponseModel>> CreateReplacementAsync(RmAdjustmentReplacementRequestModel request);
        Task<Result<List<RmAdjustmentReplacementResponseModel>>> GetReplacementsAsync(int rmAdjustmentId);
    }

    /// <summary>
    /// The three adjustment status strings declared here; code can compare against these constants
    /// instead of repeating the literals.
    /// </summary>
    public static class RmAdjustmentStatus
    {
        public const string Pending = "PENDING";
        public const string Returned = "RETURNED";
        public const string Completed = "COMPLETED";
    }
}
