/*
 * Integration tests that drive the Staff API through the shared ApiFixture and then read the
 * database directly to check what each call stored. Each test creates its own staff under a
 * distinct name and filters by the returned id, because the class fixture keeps one database
 * across all tests here. Dates are compared against today in Yangon time. Failure cases check both
 * the error text and that no row was written.
 */
using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;
using System.Net;

namespace EnterpriseApplications.Tests;

public class StaffTests : IClassFixture<ApiFixture>
{
    /// <summary>
    /// Shared by every test in this class through IClassFixture, so rows from earlier tests remain
    /// visible to later ones.
    /// </summary>
    private readonly ApiFixture _api;

    public StaffTests(ApiFixture api)
    {
        _api = api;
    }

    /// <summary>
    /// The emergency contact name is set only when an emergency phone is passed, so omitting the
    /// phone sends a blank contact. modifiedBy 7 is the value the Update test expects to see as
    /// ChangedBy in the audit log.
    /// </summary>
    private static object Request(int id, string name, string position = "Clerk", string nrc = "12/YAGANA(N)123456",
        string phone = "09123456789", string? emergencyPhone = null) => new
    {
        id, name, gender = "Male", nrc, position, phone, address = "Yangon", joinDate = "2026-01-05", baseSalary = 350000,
        emergencyContactName = emergencyPhone == null ? null : "Daw Mya", emergencyContactPhone = emergencyPhone, modifiedBy = 7
    };

    /// <summary>
    /// Uses the calendar date in Yangon rather than UTC, so history start and end dates match near
    /// midnight UTC, when the two dates differ.
    /// </summary>
    private DateOnly Today => DateOnly.FromDateTime(TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Asia/Yangon"));

    [Fact]
    public async Task Create_SavesCodePhoneContactAndFirstJobHistory()
    {
        var id = await _api.CreateStaff("create", "2026-01-05", emergencyPhone: "+95 9 987 654 321");

        var staff = _api.Query(db => db.Staff.Single(x => x.Id == id));
        var contact = _api.Query(db => db.EmergencyContacts.Single(x => x.StaffId == id));
        var history = _api.Query(db => db.StaffJobHistories.Single(x => x.StaffId == id));
        // The contact phone was sent as "+95 9 987 654 321", so the expected "09987654321" shows
        // that the country code and spaces are normalised away.
        Assert.Matches("^ST[0-9]{4}$", staff.StaffCode);
        Assert.Equal(("09123456789", "09987654321"), (staff.Phone, contact.Phone));
        Assert.Equal(("Clerk", 300000m, new DateOnly(2026, 1, 5), (DateOnly?)null),
            (history.Position, history.BaseSalary, history.EffectiveStartDate, history.EffectiveEndDate));
    }

    [Fact]
    public async Task Create_WithoutJoinDateOrEmergencyContact_StartsHistoryToday()
    {
        var id = await _api.CreateStaff("no-join-date");

        Assert.Equal(Today, _api.Query(db => db.StaffJobHistories.Single(x => x.StaffId == id).EffectiveStartDate));
        Assert.False(_api.Query(db => db.EmergencyContacts.Any(x => x.StaffId == id)));
    }

    /// <summary>
    /// Each row breaks exactly one rule: the NRC lacks its bracketed part, the staff phone starts
    /// with 08, or the emergency phone is too short. The last two cases expect the same message.
    /// </summary>
    [Theory]
    [InlineData("12/YAGANA123456", "09123456789", null, "မှတ်ပုံတင် ပုံစံ မမှန်ပါ။ ဥပမာ - 12/YAGANA(N)123456")]
    [InlineData("12/YAGANA(N)123456", "08123456789", null, "ဖုန်းနံပါတ် ပုံစံ မမှန်ပါ။ 09 ဖြင့် စတင်သော နံပါတ် ထည့်ပါ။")]
    [InlineData("12/YAGANA(N)123456", "09123456789", "12345", "ဖုန်းနံပါတ် ပုံစံ မမှန်ပါ။ 09 ဖြင့် စတင်သော နံပါတ် ထည့်ပါ။")]
    public async Task Create_RefusesBadNrcOrPhone(string nrc, string phone, string? emergencyPhone, string message)
    {
        Assert.Equal(message, await _api.Fails(HttpStatusCode.BadRequest, "api/Staff/Create", Request(0, "invalid", nrc: nrc, phone: phone, emergencyPhone: emergencyPhone)));
        // The name "invalid" is used only by this theory, so any row with it means a refused
        // request still saved data.
        Assert.False(_api.Query(db => db.Staff.Any(x => x.Name == "invalid")));
    }

    [Fact]
    public async Task Update_KeepsCodeStartsNewHistoryLogsPositionAndDropsBlankContact()
    {
        var id = await _api.CreateStaff("update", "2026-01-05", emergencyPhone: "09987654321");
        var code = _api.Query(db => db.Staff.Single(x => x.Id == id).StaffCode);

        // This request has no emergency phone, so the contact fields are null, and it changes the
        // position from Clerk to Supervisor.
        await _api.Ok("api/Staff/Update", Request(id, "update", position: "Supervisor"));

        var histories = _api.Query(db => db.StaffJobHistories.Where(x => x.StaffId == id).OrderBy(x => x.Id).ToList());
        Assert.Equal(code, _api.Query(db => db.Staff.Single(x => x.Id == id).StaffCode));
        // The old history is closed the day before the new one starts, so the two ranges neither
        // overlap nor leave a gap.
        Assert.Equal(Today.AddDays(-1), histories[0].EffectiveEndDate);
        Assert.Equal(("Supervisor", 350000m, Today, (DateOnly?)null),
            (histories[1].Position, histories[1].BaseSalary, histories[1].EffectiveStartDate, histories[1].EffectiveEndDate));
        var log = _api.Query(db => db.StaffAuditLogs.Single(x => x.StaffId == id));
        Assert.Equal(("Clerk", "Supervisor", (int?)7), (log.OldValue, log.NewValue, log.ChangedBy));
        Assert.True(_api.Query(db => db.EmergencyContacts.Single(x => x.StaffId == id).DelFg));
    }

    [Fact]
    public async Task Update_OnTheDayTheHistoryStartsReplacesIt()
    {
        // Created without a join date, so its history starts today and the update falls on the
        // same day.
        var id = await _api.CreateStaff("same-day");

        await _api.Ok("api/Staff/Update", Request(id, "same-day", position: "Supervisor"));

        // The !DelFg filter picks the one live row, so any replaced row may remain as a
        // soft-deleted record.
        var live = _api.Query(db => db.StaffJobHistories.Single(x => x.StaffId == id && !x.DelFg));
        Assert.Equal(("Supervisor", Today, (DateOnly?)null), (live.Position, live.EffectiveStartDate, live.EffectiveEndDate));
    }

    [Fact]
    public async Task GetById_AnswersStaffWithContactOrNotFound()
    {
        var id = await _api.CreateStaff("by-id", emergencyPhone: "09987654321");

        var data = await _api.Ok("api/Staff/GetById", id);

        Assert.Equal(("by-id", "Daw Mya"), (data.GetProperty("name").GetString(), data.GetProperty("emergencyContactName").GetString()));
        // 999999 is taken to be an id no test creates.
        Assert.Equal("Staff is not found.", await _api.Fails(HttpStatusCode.NotFound, "api/Staff/GetById", 999999));
    }

    [Fact]
    public async Task GetAll_ListsStaff()
    {
        var id = await _api.CreateStaff("get-all");

        var data = await _api.Ok("api/Staff/GetAll", new { });

        // Checks membership rather than a count, because other tests add staff to the same
        // database.
        Assert.Contains(data.EnumerateArray(), x => x.GetProperty("id").GetInt32() == id);
    }

    [Fact]
    public async Task GetPaginated_SearchesContactsSortsPagesAndShowsDeleted()
    {
        await _api.CreateStaff("page-a", emergencyPhone: "09555000111");
        await _api.CreateStaff("page-b", emergencyPhone: "09555000111");
        await _api.Ok("api/Staff/Delete", await _api.CreateStaff("page-c", emergencyPhone: "09555000111"));

        // All three share the contact phone, but page-c is deleted, so the live total is 2. With a
        // page size of 1, sorting names descending puts page-b first.
        var live = await _api.Ok("api/Staff/getAllPaginated", new { pageSetting = new { searchText = "09555000111", sortColumn = "name", sortDirection = "desc", pageSize = 1 } });
        // Expects 3 only because no other test in this class uses a name containing "page-".
        var all = await _api.Ok("api/Staff/getAllPaginated", new { includeDeleted = true, pageSetting = new { searchText = "page-" } });

        Assert.Equal(2, live.GetProperty("totalCount").GetInt32());
        Assert.Equal("page-b", live.GetProperty("dataList")[0].GetProperty("name").GetString());
        Assert.Equal(3, all.GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task Delete_RefusedWhileAdvanceIsOwedElseSoftDeletesStaffAndContacts()
    {
        var id = await _api.CreateStaff("delete", emergencyPhone: "09987654321");
        // IsSettled is not set here, so this advance counts as still owed.
        _api.Seed(new StaffSalaryAdvance { StaffId = id, MonthlyRepaymentAmount = 10000, RemainingAmount = 10000 });

        Assert.Equal("ကျန်ငွေရှိသော ကြိုတင်ထုတ်ငွေ ရှိနေသောကြောင့် ဝန်ထမ်းကို ဖျက်၍မရပါ။",
            await _api.Fails(HttpStatusCode.BadRequest, "api/Staff/Delete", id));

        // ExecuteUpdate writes straight to the database without loading entities, settling the
        // advance so the second Delete can succeed.
        _api.Query(db => db.StaffSalaryAdvances.Where(x => x.StaffId == id).ExecuteUpdate(x => x.SetProperty(a => a.IsSettled, true)));
        await _api.Ok("api/Staff/Delete", id);

        Assert.True(_api.Query(db => db.Staff.Single(x => x.Id == id).DelFg));
        Assert.True(_api.Query(db => db.EmergencyContacts.Single(x => x.StaffId == id).DelFg));
    }
}
