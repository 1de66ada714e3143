/*
 * Exercises the pricing term endpoints against one product and one unit seeded directly, whose ids
 * the constructor caches. Term builds each request body with fixed prices around those ids, and
 * Create posts it and finds the saved row by its remark. Each test therefore uses its own remark.
 * Tests check saving, the product and unit names shown by GetById, updates, listing, paging with
 * sorting, soft delete and validation.
 */
using Database.AppDbContextModels;
using System.Net;

namespace EnterpriseApplications.Tests;

public class PricingTermTests : IClassFixture<ApiFixture>
{
    private readonly ApiFixture _api;
    private readonly int _productId;
    private readonly int _unitId;

    public PricingTermTests(ApiFixture api)
    {
        _api = api;
        // Seeds only on the first test of the class. The Single calls below rely on exactly one
        // product and one unit existing.
        if (!_api.Query(db => db.Products.Any()))
        {
            _api.Seed(new Product { ProductCode = "P001", ProductName = "Rice 5kg" },
                new ProductUnit { UnitCode = "PU9001", UnitName = "အိတ်", Type = "COUNT" });
        }
        _productId = _api.Query(db => db.Products.Single().Id);
        _unitId = _api.Query(db => db.ProductUnits.Single().Id);
    }

    /// <summary>
    /// productId can be overridden, for example with 0 to get the missing-product refusal.
    /// effectiveDate may be null, and the fixture's serializer then leaves it out of the body.
    /// createdBy and modifiedBy are sent as numbers.
    /// </summary>
    private object Term(string remark, int id = 0, decimal retailPrice = 1200, string? effectiveDate = "2026-12-01", int? productId = null) => new
    {
        id, productId = productId ?? _productId, unitId = _unitId, originalPrice = 1000, retailPrice,
        wholesalePrice = 1100, distributionPrice = 1050, effectiveDate, remark, createdBy = 1, modifiedBy = 2
    };

    /// <summary>
    /// Looks up by remark with Single, so each remark may be created only once in this class.
    /// </summary>
    private async Task<int> Create(string remark, decimal retailPrice = 1200)
    {
        await _api.Ok("api/PricingTerm/Create", Term(remark, retailPrice: retailPrice));
        return _api.Query(db => db.PricingTerms.Single(x => x.Remark == remark).Id);
    }

    [Fact]
    public async Task Create_SavesTerm()
    {
        // Uses Post instead of Ok because the success message sits at the top of the body, while
        // Ok answers only the data.
        var (_, body) = await _api.Post("api/PricingTerm/Create", Term("create"));

        Assert.Equal("Pricing Term is created successfully.", body.GetProperty("message").GetString());
        var saved = _api.Query(db => db.PricingTerms.Single(x => x.Remark == "create"));
        // The date string is stored as a DateOnly, and a new term is not marked deleted.
        Assert.Equal((1200m, new DateOnly(2026, 12, 1), false), (saved.RetailPrice, saved.EffectiveDate, saved.DelFg));
    }

    [Fact]
    public async Task GetById_ShowsProductAndUnit()
    {
        var id = await Create("by-id");

        var data = await _api.Ok("api/PricingTerm/GetById", id);

        Assert.Equal("P001", data.GetProperty("productCode").GetString());
        Assert.Equal("Rice 5kg", data.GetProperty("productName").GetString());
        Assert.Equal("အိတ်", data.GetProperty("unitName").GetString());
    }

    [Fact]
    public async Task Update_ChangesPriceAndTakesModifiedByAsNumber()
    {
        var id = await Create("update");

        // The update keeps the remark and changes only the retail price and the effective date;
        // modifiedBy is sent as 2.
        await _api.Ok("api/PricingTerm/Update", Term("update", id, retailPrice: 1500, effectiveDate: "2026-12-05"));

        var data = await _api.Ok("api/PricingTerm/GetById", id);
        Assert.Equal(1500m, data.GetProperty("retailPrice").GetDecimal());
        // effectiveDate comes back as a plain date string with no time part.
        Assert.Equal("2026-12-05", data.GetProperty("effectiveDate").GetString());
        Assert.Equal(2, data.GetProperty("modifiedBy").GetInt32());
    }

    [Fact]
    public async Task GetAll_ListsTerms()
    {
        var id = await Create("get-all");

        var data = await _api.Ok("api/PricingTerm/GetAll", new { });

        Assert.Contains(data.EnumerateArray(), x => x.GetProperty("id").GetInt32() == id);
    }

    [Fact]
    public async Task GetPaginated_SearchesSortsAndPages()
    {
        // Retail prices 10, 30 and 20 sorted descending give 30, 20, 10. The first page of two
        // therefore holds page-b then page-c, and totalCount still counts all three matches.
        await Create("page-a", 10);
        await Create("page-b", 30);
        await Create("page-c", 20);

        var data = await _api.Ok("api/PricingTerm/getAllPaginated", new
        {
            pageSetting = new { searchText = "page-", sortColumn = "RetailPrice", sortDirection = "desc", pageNo = 1, pageSize = 2 }
        });

        Assert.Equal(3, data.GetProperty("totalCount").GetInt32());
        Assert.Equal(new[] { "page-b", "page-c" }, data.GetProperty("dataList").EnumerateArray().Select(x => x.GetProperty("remark").GetString()));
    }

    [Fact]
    public async Task Delete_HidesTermFromReads()
    {
        var id = await Create("delete");

        // After a soft delete the term disappears from GetAll and GetById. Paging with
        // includeDeleted still returns it with delFg set, and "delete" matches only this remark.
        await _api.Ok("api/PricingTerm/Delete", id);

        var all = await _api.Ok("api/PricingTerm/GetAll", new { });
        Assert.DoesNotContain(all.EnumerateArray(), x => x.GetProperty("id").GetInt32() == id);
        Assert.Equal("Pricing Term is not found.", await _api.Fails(HttpStatusCode.NotFound, "api/PricingTerm/GetById", id));
        var withDeleted = await _api.Ok("api/PricingTerm/getAllPaginated", new { includeDeleted = true, pageSetting = new { searchText = "delete" } });
        Assert.True(withDeleted.GetProperty("dataList")[0].GetProperty("delFg").GetBoolean());
    }

    [Fact]
    public async Task InvalidRequests_AreRefusedAndSaveNothing()
    {
        // Each invalid create differs from a good one in a single field and answers 400 with its
        // own message. All use the remark "invalid", so one Any check shows none was saved.
        Assert.Equal("ထုတ်ကုန် ရွေးချယ်ရန် လိုအပ်ပါသည်။",
            await _api.Fails(HttpStatusCode.BadRequest, "api/PricingTerm/Create", Term("invalid", productId: 0)));
        Assert.Equal("သတ်မှတ်နေ့စွဲ ထည့်သွင်းရန် လိုအပ်ပါသည်။",
            await _api.Fails(HttpStatusCode.BadRequest, "api/PricingTerm/Create", Term("invalid", effectiveDate: null)));
        Assert.Equal("လက်လီဈေးသည် ၀ သို့မဟုတ် ၀ ထက် ကြီးရပါမည်။",
            await _api.Fails(HttpStatusCode.BadRequest, "api/PricingTerm/Create", Term("invalid", retailPrice: -1)));
        Assert.False(_api.Query(db => db.PricingTerms.Any(x => x.Remark == "invalid")));

        // Update and Delete of an unknown id answer 404 with the same message as GetById.
        Assert.Equal("Pricing Term is not found.", await _api.Fails(HttpStatusCode.NotFound, "api/PricingTerm/Update", Term("invalid", 999999)));
        Assert.Equal("Pricing Term is not found.", await _api.Fails(HttpStatusCode.NotFound, "api/PricingTerm/Delete", 999999));
    }
}
