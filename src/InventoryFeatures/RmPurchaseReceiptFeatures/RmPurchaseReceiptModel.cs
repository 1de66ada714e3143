// Named by the service interface beside it; nothing in this code reads a member yet.
namespace Domain.Features.InventoryFeatures.RmPurchaseReceiptFeatures
{
    public class RmPurchaseReceiptRequestModel
    {
    }

    public class RmPurchaseReceiptSummaryResponseModel
    {
    }
}
