/*
 * Entity row for a product unit, joined to pricing terms by Id to supply UnitName. Type is
 * nullable, and the unit service interface offers a dropdown list that takes a type string.
 */
namespace Database.AppDbContextModels;

public partial class ProductUnit
{
    public int Id { get; set; }
    public string? Type { get; set; }
    public string UnitCode { get; set; } = null!;
    public string? UnitNameEng { get; set; }
    public string UnitName { get; set; } = null!;
    public string? Symbol { get; set; }
    public string? Description { get; set; }
    public string? Remark { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public int? ModifiedBy { get; set; }
}
