/*
 * Shapes of product unit data crossing the API: a request model for create and update, a full
 * response model, a list request, and a slimmer lookup row for dropdowns. Required strings default
 * to string.Empty, so a new instance holds empty text rather than null.
 */
namespace Domain.Features.MasterSetupFeatures.ProductUnitFeatures
{
    public class ProductUnitRequestModel
    {
        public int Id { get; set; }
        public string? Type { get; set; }
        public string UnitCode { get; set; } = string.Empty;
        public string? UnitNameEng { get; set; }
        public string UnitName { get; set; } = string.Empty;
        public string? Symbol { get; set; }
        public string? Description { get; set; }
        public string? Remark { get; set; }
        /// <summary>
        /// The request carries the audit user ids itself but has no date or DelFg fields.
        /// </summary>
        public int? CreatedBy { get; set; }
        public int? ModifiedBy { get; set; }
    }

    public class ProductUnitResponseModel
    {
        public int Id { get; set; }
        public string? Type { get; set; }
        public string UnitCode { get; set; } = string.Empty;
        public string? UnitNameEng { get; set; }
        public string UnitName { get; set; } = string.Empty;
        public string? Symbol { get; set; }
        public string? Description { get; set; }
        public string? Remark { get; set; }
        public bool DelFg { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// CreatedBy is int here but int? on the ProductUnit entity, so a response cannot show a
        /// missing creator as null.
        /// </summary>
        public int CreatedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public int? ModifiedBy { get; set; }
    }

    public class ProductUnitListRequestModel
    {
        /// <summary>
        /// False unless the payload sets it.
        /// </summary>
        public bool IncludeDeleted { get; set; }
        /// <summary>
        /// Initialised so that a list request without PageSetting still has one to pass on for
        /// search, sort and paging.
        /// </summary>
        public PageSettingModel PageSetting { get; set; } = new PageSettingModel();
    }

    /// <summary>
    /// Carries only id, code, names and symbol, leaving out type, description and audit fields.
    /// </summary>
    public class UnitLookupResponseModel
    {
        public int Id { get; set; }
        public string UnitCode { get; set; } = string.Empty;
        public string? UnitNameEng { get; set; }
        public string UnitName { get; set; } = string.Empty;
        public string? Symbol { get; set; }
    }
}
