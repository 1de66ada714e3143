/*
 * Drives the accounts receivable endpoints end to end through the shared ApiFixture. Each test
 * posts anonymous JSON bodies, then checks either the response data or the rows read back with
 * Query. Record builds a request body with a default for every field, and Create posts it and
 * finds the new row by customer name. The fixture's database is emptied only once per class, so
 * rows from earlier tests remain, and each test picks customer names and payment methods that no
 * other test here uses.
 */
using System.Net;

namespace EnterpriseApplications.Tests;

public class AccountsReceivableTests : IClassFixture<ApiFixture>
{
    /// <summary>
    /// One instance is shared by every test in the class through IClassFixture, so each test sees
    /// rows the others left behind.
    /// </summary>
    private readonly ApiFixture _api;

    public AccountsReceivableTests(ApiFixture api)
    {
        _api = api;
    }

    /// <summary>
    /// The total defaults to 50000 and the invoice number is built from the customer name. An id of
    /// 0 is sent on create, and Update passes the real id. There is no code field, so any code in
    /// the saved row must come from the server.
    /// </summary>
    private static object Record(string customerName, decimal totalAmount = 50000, decimal paidAmount = 0, long id = 0,
        string paymentMethod = "KPay", string invoiceDate = "2026-12-01") => new
    {
        id, customerName, invoiceNo = "INV-" + customerName, invoiceDate, dueDate = "2026-12-31", totalAmount, paidAmount, paymentMethod
    };

    /// <summary>
    /// Looks the row up with Single on the customer name, which throws if that name was created
    /// twice in this class.
    /// </summary>
    private async Task<long> Create(string customerName, decimal paidAmount = 0, string paymentMethod = "KPay", string invoiceDate = "2026-12-01")
    {
        await _api.Ok("api/AccountsReceivable/Create", Record(customerName, paidAmount: paidAmount, paymentMethod: paymentMethod, invoiceDate: invoiceDate));
        return _api.Query(db => db.AccountsReceivables.Single(x => x.CustomerName == customerName).Id);
    }

    [Fact]
    public async Task Create_GivesCodeStatusAndCashDefault()
    {
        // A payment method of a single space checks that a blank method is saved as Cash.
        var id = await Create("create", paymentMethod: " ");

        var saved = _api.Query(db => db.AccountsReceivables.Single(x => x.Id == id));
        // The expected code carries today's date in the Asia/Yangon zone, followed by four digits,
        // so the check follows the Yangon calendar day rather than the UTC one.
        var today = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Asia/Yangon");
        Assert.Matches($"^AR-{today:yyyyMMdd}[0-9]{{4}}$", saved.ArCode);
        Assert.Equal((50000m, "မပေးရသေး", "Cash"), (saved.RemainingAmount, saved.Status, saved.PaymentMethod));
    }

    /// <summary>
    /// Each case gives the paid amount, the remaining balance expected from the 50000 total, and
    /// the status. For example, 20000 paid leaves 30000. Paying 60000 still leaves 0, not a
    /// negative balance, and gets the same status as an exact payment.
    /// </summary>
    [Theory]
    [InlineData(0, 50000, "မပေးရသေး")]
    [InlineData(20000, 30000, "တစိတ်တပိုင်း")]
    [InlineData(50000, 0, "ပေးပြီး")]
    [InlineData(60000, 0, "ပေးပြီး")]
    public async Task Update_RecomputesRemainingAndStatusAndKeepsCode(decimal paidAmount, decimal remaining, string status)
    {
        // The paid amount is part of the name, so each case's row stays distinct among the rows
        // that persist between cases.
        var name = "update-" + paidAmount;
        // The row is created with 1 paid, so every case, including 0, is a real change on update.
        var id = await Create(name, paidAmount: 1);
        var code = _api.Query(db => db.AccountsReceivables.Single(x => x.Id == id).ArCode);

        await _api.Ok("api/AccountsReceivable/Update", Record(name, paidAmount: paidAmount, id: id));

        var data = await _api.Ok("api/AccountsReceivable/GetById", id);
        Assert.Equal(code, data.GetProperty("arCode").GetString());
        Assert.Equal(remaining, data.GetProperty("remainingAmount").GetDecimal());
        Assert.Equal(status, data.GetProperty("status").GetString());
    }

    [Fact]
    public async Task InvalidAmounts_AreRefusedAndSaveNothing()
    {
        // Both invalid creates answer 400 with their own message. They share the name "invalid",
        // so a single Any check proves neither was saved.
        Assert.Equal("စုစုပေါင်း ပမာဏသည် 0 ထက်ကြီးရမည်။",
            await _api.Fails(HttpStatusCode.BadRequest, "api/AccountsReceivable/Create", Record("invalid", totalAmount: 0)));
        Assert.Equal("ပေးပြီး ပမာဏသည် 0 ထက် မနည်းရပါ။",
            await _api.Fails(HttpStatusCode.BadRequest, "api/AccountsReceivable/Create", Record("invalid", paidAmount: -1)));
        Assert.False(_api.Query(db => db.AccountsReceivables.Any(x => x.CustomerName == "invalid")));
        Assert.Equal("Accounts Receivable is not found.",
            await _api.Fails(HttpStatusCode.NotFound, "api/AccountsReceivable/GetById", 999999));
    }

    [Fact]
    public async Task GetList_MatchesSearchTextNewestInvoiceFirst()
    {
        // Neither customer name contains the searched payment method, so the search must reach
        // that field. The later invoice date has to come first.
        await Create("list-old", paymentMethod: "WavePay", invoiceDate: "2026-11-01");
        await Create("list-new", paymentMethod: "WavePay", invoiceDate: "2026-11-20");

        var data = await _api.Ok("api/AccountsReceivable/GetList", "WavePay");

        Assert.Equal(new[] { "list-new", "list-old" }, data.EnumerateArray().Select(x => x.GetProperty("customerName").GetString()));
    }

    [Fact]
    public async Task GetPaginated_SearchesSortsPagesAndShowsDeleted()
    {
        await Create("page-a", paymentMethod: "AyaPay");
        await Create("page-b", paymentMethod: "AyaPay");
        // page-c is created and deleted in the same statement.
        await _api.Ok("api/AccountsReceivable/Delete", await Create("page-c", paymentMethod: "AyaPay"));

        // This sorts by customer name descending, one row per page. page-c is deleted and left
        // out, so page-b comes first, and totalCount counts both live matches, not just the one
        // shown.
        var live = await _api.Ok("api/AccountsReceivable/getAllPaginated", new { pageSetting = new { searchText = "AyaPay", sortColumn = "customerName", sortDirection = "desc", pageSize = 1 } });
        // includeDeleted brings page-c back, giving a count of 3.
        var all = await _api.Ok("api/AccountsReceivable/getAllPaginated", new { includeDeleted = true, pageSetting = new { searchText = "AyaPay" } });

        Assert.Equal(2, live.GetProperty("totalCount").GetInt32());
        Assert.Equal("page-b", live.GetProperty("dataList")[0].GetProperty("customerName").GetString());
        Assert.Equal(3, all.GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task Delete_IsSoft()
    {
        var id = await Create("delete");

        await _api.Ok("api/AccountsReceivable/Delete", id);

        // The row survives with DelFg set, and a second delete of the same id answers 404, so
        // deleted rows count as absent.
        Assert.True(_api.Query(db => db.AccountsReceivables.Single(x => x.Id == id).DelFg));
        Assert.Equal("Accounts Receivable is not found.", await _api.Fails(HttpStatusCode.NotFound, "api/AccountsReceivable/Delete", id));
    }
}
