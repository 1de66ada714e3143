/*
 * Contract for RmPurchase records (create, update, delete, lookup and paged list) plus two
 * separate sets of status strings, one for the order and one for payment.
 */
using Shared;
using Shared.Models;
using System.Threading.Tasks;

namespace Domain.Features.InventoryFeatures.RmPurchaseFeatures
{
    public interface IRmPurchaseService
    {
        Task<Result<RmPurchaseResponseModel>> CreateRmPurchaseAsync(RmPurchaseRequestModel request);
        Task<Result<RmPurchaseResponseModel>> UpdateRmPurchaseAsync(RmPurchaseRequestModel request);
        Task<Result<RmPurchaseResponseModel>> DeleteRmPurchaseAsync(int id);
        Task<Result<RmPurchaseResponseModel>> GetRmPurchaseByIdAsync(int id);
        Task<Result<PagingResponse<RmPurchaseResponseModel>>> GetPagination(RmPurchaseListRequestModel request);
    }

    /// <summary>
    /// Order status values; three are declared.
    /// </summary>
    public static class RmPurchaseStatus
    {
        public const string Ordered = "ORDERED";
        public const string Received = "RECEIVED";
        public const string Cancelled = "CANCELLED";
    }

    /// <summary>
    /// Payment status values, kept apart from RmPurchaseStatus so order and payment state use
    /// distinct sets of strings.
    /// </summary>
    public static class RmPurchasePaymentStatus
    {
        public const string Unpaid = "UNPAID";
        public const string PartiallyPaid = "PARTIALLY_PAID";
        public const string Paid = "PAID";
    }
}
