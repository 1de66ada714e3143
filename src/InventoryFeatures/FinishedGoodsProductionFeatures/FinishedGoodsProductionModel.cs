// Named by the service interface beside it; nothing in this code reads a member yet.
namespace Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures
{
    public class FinishedGoodsProductionRequestModel
    {
    }

    public class FinishedGoodsProductionResponseModel
    {
    }

    public class FinishedGoodsProductionListRequestModel
    {
    }

    public class ProductionRmConsumptionResponseModel
    {
    }
}
