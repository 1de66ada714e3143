/*
 * Tests the product unit endpoints, mainly how unit codes are issued and guarded. Unit builds a
 * body with an empty code and a remark made of "r-" plus the name. Create posts that body and
 * reads the saved row back by name, so the server must fill in the code. Tests check the
 * PU-plus-four-digits format, uniqueness, conflicts on update, that deleted and otherwise held
 * codes are stepped past, and how lists, dropdowns and paging order and filter rows.
 */
using Database.AppDbContextModels;
using System.Net;
using System.Text.Json;

namespace EnterpriseApplications.Tests;

public class ProductUnitTests : IClassFixture<ApiFixture>
{
    private readonly ApiFixture _api;

    public ProductUnitTests(ApiFixture api)
    {
        _api = api;
    }

    /// <summary>
    /// The "r-" remark gives paging a search term that hits the remark field only, since neither
    /// the name nor the English name contains it.
    /// </summary>
    private static object Unit(string unitName, string type = "WEIGHT", int id = 0, string unitCode = "") =>
        new { id, type, unitCode, unitName, unitNameEng = unitName + " eng", symbol = "u", remark = "r-" + unitName };

    /// <summary>
    /// The code is left empty so the server assigns it; the row is read back with Single on the
    /// unit name.
    /// </summary>
    private async Task<ProductUnit> Create(string unitName, string type = "WEIGHT")
    {
        await _api.Ok("api/ProductUnit/Create", Unit(unitName, type));
        return _api.Query(db => db.ProductUnits.Single(x => x.UnitName == unitName));
    }

    private static IEnumerable<string?> Names(JsonElement list) => list.EnumerateArray().Select(x => x.GetProperty("unitName").GetString());

    [Fact]
    public async Task Create_GivesEachUnitItsOwnCode()
    {
        var first = await Create("create-1");
        var second = await Create("create-2");

        Assert.Matches("^PU[0-9]{4}$", first.UnitCode);
        Assert.NotEqual(first.UnitCode, second.UnitCode);
    }

    [Fact]
    public async Task Update_SavesAndRefusesAnotherUnitsCode()
    {
        var taken = await Create("update-taken");
        var unit = await Create("update");

        // Another unit's code, lower-cased and padded with spaces, is still refused with 409. The
        // server therefore treats it as the same code.
        Assert.Equal("Unit Code is already existed.", await _api.Fails(HttpStatusCode.Conflict, "api/ProductUnit/Update",
            Unit("update", id: unit.Id, unitCode: " " + taken.UnitCode.ToLower() + " ")));

        // Resending the unit's own code is accepted; only a code held by another unit conflicts.
        await _api.Ok("api/ProductUnit/Update", Unit("update-renamed", id: unit.Id, unitCode: unit.UnitCode));
        Assert.Equal("update-renamed", _api.Query(db => db.ProductUnits.Single(x => x.Id == unit.Id).UnitName));
    }

    [Fact]
    public async Task GetById_AnswersUnitOrNotFound()
    {
        var unit = await Create("by-id");

        var data = await _api.Ok("api/ProductUnit/GetById", unit.Id);

        Assert.Equal(unit.UnitCode, data.GetProperty("unitCode").GetString());
        Assert.Equal("Product Unit is not found.", await _api.Fails(HttpStatusCode.NotFound, "api/ProductUnit/GetById", 999999));
    }

    [Fact]
    public async Task GetAll_IsOrderedByCode()
    {
        await Create("all-1");
        await Create("all-2");

        var codes = (await _api.Ok("api/ProductUnit/GetAll", new { })).EnumerateArray().Select(x => x.GetProperty("unitCode").GetString()).ToList();

        // The list must already be in ordinal order of code.
        Assert.Equal(codes.OrderBy(x => x, StringComparer.Ordinal), codes);
    }

    [Fact]
    public async Task GetPaginated_SearchesSortsPagesAndShowsDeleted()
    {
        await Create("page-a");
        var deleted = await Create("page-b");
        await Create("page-c");
        await _api.Ok("api/ProductUnit/Delete", deleted.Id);

        // The search matches the remark. With page-b deleted, sorting by name descending with one
        // row per page gives page-c, and totalCount counts the two live rows.
        var live = await _api.Ok("api/ProductUnit/getAllPaginated", new { pageSetting = new { searchText = "r-page", sortColumn = "unitName", sortDirection = "desc", pageSize = 1 } });
        // With deleted rows included and the default ascending sort, page 2 of size 2 holds the
        // third row, page-c.
        var all = await _api.Ok("api/ProductUnit/getAllPaginated", new { includeDeleted = true, pageSetting = new { searchText = "r-page", sortColumn = "unitName", pageNo = 2, pageSize = 2 } });

        Assert.Equal(2, live.GetProperty("totalCount").GetInt32());
        Assert.Equal(new[] { "page-c" }, Names(live.GetProperty("dataList")));
        Assert.Equal(3, all.GetProperty("totalCount").GetInt32());
        Assert.Equal(new[] { "page-c" }, Names(all.GetProperty("dataList")));
    }

    [Fact]
    public async Task Delete_IsSoftAndCodesAreNeverIssuedAgain()
    {
        var unit = await Create("delete");
        await _api.Ok("api/ProductUnit/Delete", unit.Id);

        Assert.True(_api.Query(db => db.ProductUnits.Single(x => x.Id == unit.Id).DelFg));
        // Deleted units are left out of both GetAll and the dropdown list.
        Assert.DoesNotContain("delete", Names(await _api.Ok("api/ProductUnit/GetAll", new { })));
        Assert.DoesNotContain("delete", Names(await _api.Ok("api/ProductUnit/GetDropdownList", new { })));

        // A code already held by a row, here one written outside the tracker, is stepped past.
        var next = int.Parse(unit.UnitCode[2..]) + 1;
        // Worked example: if the deleted unit held PU0007, a deleted row holding PU0008 is written
        // directly. The next create must then get PU0009, reusing neither code.
        _api.Seed(new ProductUnit { UnitCode = $"PU{next:D4}", UnitName = "outside", DelFg = true });
        var created = await Create("after-delete");
        Assert.Equal($"PU{next + 1:D4}", created.UnitCode);
    }

    [Fact]
    public async Task Dropdowns_OrderByNameAndMatchTypeExactly()
    {
        // drop-c has a lower-case type. It appears in the plain dropdown but not in the one
        // filtered by VOLUME, so the type match is case-sensitive. Both lists come back ordered by
        // name, not by creation order.
        await Create("drop-b", "VOLUME");
        await Create("drop-a", "VOLUME");
        await Create("drop-c", "volume");

        var names = Names(await _api.Ok("api/ProductUnit/GetDropdownList", new { }));
        var byType = Names(await _api.Ok("api/ProductUnit/GetDropdownListByType", "VOLUME"));

        Assert.Equal(new[] { "drop-a", "drop-b", "drop-c" }, names.Where(x => x!.StartsWith("drop-")));
        Assert.Equal(new[] { "drop-a", "drop-b" }, byType);
    }
}
