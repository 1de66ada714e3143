/*
 * Contract for receipts against an RmPurchase: a summary keyed by purchase Id, and creating a
 * receipt, which returns the same summary model.
 */
using Domain.Features.InventoryFeatures.RmPurchaseFeatures;
using Shared;
using System.Threading.Tasks;

namespace Domain.Features.InventoryFeatures.RmPurchaseReceiptFeatures
{
    public interface IRmPurchaseReceiptService
    {
        Task<Result<RmPurchaseReceiptSummaryResponseModel>> GetSummaryAsync(int rmPurchaseId);
        Task<Result<RmPurchaseReceiptSummaryResponseModel>> CreateReceiptAsync(RmPurchaseReceiptRequestModel request);
    }
}
