/*
 * Minimal product entity; PricingTermService reads its code and name by Id.
 */
namespace Database.AppDbContextModels;

public partial class Product
{
    public int Id { get; set; }
    public string ProductCode { get; set; } = null!;
    public string ProductName { get; set; } = null!;
}
