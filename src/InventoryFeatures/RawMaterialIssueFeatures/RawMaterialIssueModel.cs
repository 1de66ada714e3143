// Named by the service interface beside it; nothing in this code reads a member yet.
namespace Domain.Features.InventoryFeatures.RawMaterialIssueFeatures
{
    public class RawMaterialIssueRequestModel
    {
    }

    public class RawMaterialIssueResponseModel
    {
    }

    public class RawMaterialIssueListRequestModel
    {
    }
}
