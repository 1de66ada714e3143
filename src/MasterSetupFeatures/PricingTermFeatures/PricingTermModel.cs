/*
 * Defines the shapes a pricing term takes on the way in and on the way out. The request is checked
 * with data-annotation attributes. The response adds product and unit display fields plus audit
 * columns. The list request drives paged search. The request's rules live only in its attributes,
 * so they take effect only where model validation runs over the bound object.
 */
using Shared;
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.MasterSetupFeatures.PricingTermFeatures
{
    public class PricingTermRequestModel
    {
        public int Id { get; set; }
        /// <summary>
        /// The range starts at 1, so a missing id, which binds to the default 0, fails validation.
        /// UnitId below follows the same rule.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "ထုတ်ကုန် ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
        public int ProductId { get; set; }
        [Range(1, int.MaxValue, ErrorMessage = "ယူနစ် ရွေးချယ်ရန် လိုအပ်ပါသည်။")]
        public int UnitId { get; set; }
        /// <summary>
        /// Prices may be 0 but not negative: -1 fails and 0 passes. The upper bound is written as a
        /// double because Range has int and double overloads but none for decimal.
        /// </summary>
        [Range(0, double.MaxValue, ErrorMessage = "မူရင်းဈေးသည် ၀ သို့မဟုတ် ၀ ထက် ကြီးရပါမည်။")]
        public decimal OriginalPrice { get; set; }
        [Range(0, double.MaxValue, ErrorMessage = "လက်လီဈေးသည် ၀ သို့မဟုတ် ၀ ထက် ကြီးရပါမည်။")]
        public decimal RetailPrice { get; set; }
        [Range(0, double.MaxValue, ErrorMessage = "လက်ကားဈေးသည် ၀ သို့မဟုတ် ၀ ထက် ကြီးရပါမည်။")]
        public decimal WholesalePrice { get; set; }
        [Range(0, double.MaxValue, ErrorMessage = "ဖြန့်ချိဈေးသည် ၀ သို့မဟုတ် ၀ ထက် ကြီးရပါမည်။")]
        public decimal DistributionPrice { get; set; }
        /// <summary>
        /// Nullable, so a missing date arrives as null and Required rejects it.
        /// </summary>
        [Required(ErrorMessage = "သတ်မှတ်နေ့စွဲ ထည့်သွင်းရန် လိုအပ်ပါသည်။")]
        public DateOnly? EffectiveDate { get; set; }
        public string? Remark { get; set; }
        /// <summary>
        /// ModifiedBy is a nullable int, as the response model holds it.
        /// </summary>
        public int CreatedBy { get; set; }
        public int? ModifiedBy { get; set; }
    }

    #region Response

    /// <summary>
    /// Unlike the request, EffectiveDate here is non-nullable, and the response adds product code
    /// and name, unit name, DelFg and the created and modified stamps.
    /// </summary>
    public class PricingTermResponseModel
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public string ProductCode { get; set; } = string.Empty;
        public string ProductName { get; set; } = string.Empty;

        public int UnitId { get; set; }
        public string UnitName { get; set; } = string.Empty;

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

    #endregion

    #region ListRequest
    public class PricingTermListRequestModel
    {
        public string? SearchKeyword { get; set; }
        public bool IncludeDeleted { get; set; }
        /// <summary>
        /// Starts as a new instance, so a body that omits it still yields default page settings
        /// instead of null. IncludeDeleted defaults to false.
        /// </summary>
        public PageSettingModel PageSetting { get; set; } = new PageSettingModel();
    }
    #endregion
}
