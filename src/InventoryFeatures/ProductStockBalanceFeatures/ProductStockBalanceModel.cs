// Named by the service interface beside it; nothing in this code reads a member yet.
namespace Domain.Features.InventoryFeatures.ProductStockBalanceFeatures
{
    public class ProductStockBalanceResponseModel
    {
    }

    public class ProductStockBalanceListRequestModel
    {
    }

    public class ProductManualDamageRequestModel
    {
    }

    public class ProductManualDamageResponseModel
    {
    }
}
