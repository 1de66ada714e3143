// Named by the service interface beside it; nothing in this code reads a member yet.
namespace Domain.Features.InventoryFeatures.RmPurchaseFeatures
{
    public class RmPurchaseRequestModel
    {
    }

    public class RmPurchaseResponseModel
    {
    }

    public class RmPurchaseListRequestModel
    {
    }
}
