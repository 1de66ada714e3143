/*
 * Entity row holding four prices for a product and unit from an EffectiveDate. PricingTermService
 * joins ProductId and UnitId to Products and ProductUnits by Id, and its delete only sets DelFg.
 */
namespace Database.AppDbContextModels;

public partial class PricingTerm
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public int UnitId { get; set; }
    public decimal OriginalPrice { get; set; }
    public decimal RetailPrice { get; set; }
    public decimal WholesalePrice { get; set; }
    public decimal DistributionPrice { get; set; }
    public DateOnly EffectiveDate { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
