// Named by the service interface beside it; nothing in this code reads a member yet.
namespace Domain.Features.InventoryFeatures.RmAdjustmentFeatures
{
    public class RmAdjustmentRequestModel
    {
    }

    public class RmAdjustmentResponseModel
    {
    }

    public class RmAdjustmentListRequestModel
    {
    }

    public class RmAdjustmentReplacementRequestModel
    {
    }

    public class RmAdjustmentReplacementResponseModel
    {
    }

    public class RmPurchaseReceiptLookupResponseModel
    {
    }
}
