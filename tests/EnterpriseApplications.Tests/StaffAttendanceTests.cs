/*
 * Tests attendance marking and the views built from it: the weekly grid, the monthly payroll
 * summary and one staff member's month. The constructor seeds bonus rules once per class,
 * including a deleted one, so tests can check which rule applies to a month. Mark posts a batch
 * through Ok. MonthRow fetches the whole month summary and picks out one staff member's row. Staff
 * come from the fixture's CreateStaff, each with a name no other test uses.
 */
using Database.AppDbContextModels;
using System.Net;
using System.Text.Json;

namespace EnterpriseApplications.Tests;

public class StaffAttendanceTests : IClassFixture<ApiFixture>
{
    private readonly ApiFixture _api;

    public StaffAttendanceTests(ApiFixture api)
    {
        _api = api;
        if (!_api.Query(db => db.AttendanceBonusSettings.Any()))
        {
            // Each rule applies from its month onward until a later one takes over. The deleted
            // May setting must never be chosen.
            _api.Seed(new AttendanceBonusSetting { EffectiveMonth = new DateOnly(2031, 1, 1), AllowedAbsentDays = 3, BonusAmount = 1000 },
                new AttendanceBonusSetting { EffectiveMonth = new DateOnly(2031, 3, 1), AllowedAbsentDays = 1, BonusAmount = 10000 },
                new AttendanceBonusSetting { EffectiveMonth = new DateOnly(2031, 6, 1), AllowedAbsentDays = 0, BonusAmount = 500 },
                new AttendanceBonusSetting { EffectiveMonth = new DateOnly(2031, 5, 1), AllowedAbsentDays = 9, BonusAmount = 9, DelFg = true });
        }
    }

    /// <summary>
    /// attendanceDate may be null, in which case the fixture's serializer leaves it out of the
    /// body.
    /// </summary>
    private static object Entry(int staffId, string? attendanceDate, string status, int supervisorId = 0) =>
        new { staffId, attendanceDate, status, supervisorId };

    private Task<JsonElement> Mark(params object[] entries) => _api.Ok("api/StaffAttendance/MarkAttendanceBatch", new { entries });

    /// <summary>
    /// Single throws if the staff member is missing from the month's list or appears in it twice.
    /// </summary>
    private async Task<JsonElement> MonthRow(int year, int month, int staffId) =>
        (await _api.Ok("api/StaffAttendance/GetMonthlyPayroll", new { year, month })).EnumerateArray().Single(x => x.GetProperty("staffId").GetInt32() == staffId);

    [Fact]
    public async Task MarkBatch_SavesGoodEntriesAndFailsBadOnesEachOnItsOwn()
    {
        var id = await _api.CreateStaff("mark");

        // Of five entries, the LATE status, staff id 0 and the missing date each fail on their
        // own, while the PRESENT and ABSENT entries are saved. The message counts 2 successes and
        // 3 failures, and the results follow the input order.
        var (_, body) = await _api.Post("api/StaffAttendance/MarkAttendanceBatch", new
        {
            entries = new[] { Entry(id, "2031-03-03", "PRESENT"), Entry(id, "2031-03-04", "LATE"), Entry(0, "2031-03-04", "PRESENT"), Entry(id, null, "PRESENT"), Entry(id, "2031-03-05", "ABSENT") }
        });

        Assert.Equal("2 အောင်မြင်၊ 3 မအောင်မြင်ပါ။", body.GetProperty("message").GetString());
        Assert.Equal(new[] { true, false, false, false, true }, body.GetProperty("data").GetProperty("results").EnumerateArray().Select(x => x.GetProperty("isSuccess").GetBoolean()));
        Assert.Equal(2, _api.Query(db => db.StaffAttendances.Count(x => x.StaffId == id)));
    }

    [Fact]
    public async Task MarkBatch_MarkingAgainUpdatesTheRow()
    {
        var id = await _api.CreateStaff("remark");

        await Mark(Entry(id, "2031-03-06", "PRESENT"));
        // Marking the same day again changes the existing row instead of adding one.
        await Mark(Entry(id, "2031-03-06", "ABSENT"));

        Assert.Equal("ABSENT", _api.Query(db => db.StaffAttendances.Single(x => x.StaffId == id)).Status);
    }

    [Fact]
    public async Task MarkBatch_WithTwoLiveRowsForADayUpdatesTheLatest()
    {
        var id = await _api.CreateStaff("duplicate");
        _api.Seed(new StaffAttendance { StaffId = id, AttendanceDate = new DateOnly(2031, 3, 7), Status = "PRESENT", CreatedDate = new DateTime(2031, 3, 7) },
            new StaffAttendance { StaffId = id, AttendanceDate = new DateOnly(2031, 3, 7), Status = "LATE", CreatedDate = new DateTime(2031, 3, 8) });

        // Two live rows for the day exist, and the LATE one has the later CreatedDate. Only that
        // row is updated, so the earlier PRESENT row is untouched.
        await Mark(Entry(id, "2031-03-07", "ABSENT"));

        Assert.Equal(new[] { "PRESENT", "ABSENT" }, _api.Query(db => db.StaffAttendances.Where(x => x.StaffId == id).OrderBy(x => x.Id).Select(x => x.Status).ToList()));
    }

    [Fact]
    public async Task WeeklyGrid_ShowsDaysTotalsSupervisorAndRule()
    {
        var supervisor = await _api.CreateStaff("grid-boss");
        var id = await _api.CreateStaff("grid-staff");
        // The entry on the 25th falls outside the week but inside the payroll month.
        await Mark(Entry(id, "2031-03-10", "PRESENT", supervisor), Entry(id, "2031-03-11", "ABSENT", supervisor), Entry(id, "2031-03-25", "ABSENT"));

        var data = await _api.Ok("api/StaffAttendance/GetWeeklyGrid", new
        {
            weekStart = "2031-03-09", weekEnd = "2031-03-15", payrollYear = 2031, payrollMonth = 3, pageSetting = new { searchText = "grid-staff" }
        });

        var row = data.GetProperty("dataList").EnumerateArray().Single();
        // days has one entry for each date from weekStart to weekEnd, null where nothing is
        // marked. The week starts on the 9th, so the 10th and 11th are the second and third
        // entries.
        Assert.Equal(new string?[] { null, "PRESENT", "ABSENT", null, null, null, null }, row.GetProperty("days").EnumerateArray().Select(x => x.GetProperty("status").GetString()));
        // Totals cover the whole payroll month, not just the week: the absence on the 25th makes 2
        // absent days.
        Assert.Equal((1, 2, "grid-boss"), (row.GetProperty("totalPresentDays").GetInt32(), row.GetProperty("totalAbsentDays").GetInt32(), row.GetProperty("supervisorName").GetString()));
        // In March the March rule applies, with one allowed absence and a 10000 bonus.
        Assert.Equal(("2031-03-01", 1, 10000m), (row.GetProperty("appliedRuleEffectiveMonth").GetString(), row.GetProperty("allowedAbsentDaysForMonth").GetInt32(), row.GetProperty("bonusAmount").GetDecimal()));
        // A week whose start is after its end is refused with 400.
        Assert.Equal("ရက်စွဲအပိုင်းအခြား မမှန်ကန်ပါ။", await _api.Fails(HttpStatusCode.BadRequest, "api/StaffAttendance/GetWeeklyGrid",
            new { weekStart = "2031-03-15", weekEnd = "2031-03-09", payrollYear = 2031, payrollMonth = 3 }));
    }

    [Fact]
    public async Task MonthlyPayroll_EarnsBonusOnlyWithinAllowedAbsentDays()
    {
        var within = await _api.CreateStaff("within");
        var past = await _api.CreateStaff("past");
        var unmarked = await _api.CreateStaff("unmarked");
        // April falls under the March rule, which allows one absence. One absence therefore earns
        // the bonus and two lose it.
        await Mark(Entry(within, "2031-04-01", "PRESENT"), Entry(within, "2031-04-02", "ABSENT"),
            Entry(past, "2031-04-01", "ABSENT"), Entry(past, "2031-04-02", "ABSENT"));

        Assert.True((await MonthRow(2031, 4, within)).GetProperty("bonusEarned").GetBoolean());
        Assert.False((await MonthRow(2031, 4, past)).GetProperty("bonusEarned").GetBoolean());
        Assert.Equal(2, (await MonthRow(2031, 4, past)).GetProperty("totalAbsentDays").GetInt32());
        // A staff member with no marks does not earn the bonus.
        Assert.False((await MonthRow(2031, 4, unmarked)).GetProperty("bonusEarned").GetBoolean());
    }

    [Fact]
    public async Task RuleInForce_IsTheLatestLiveSettingOnOrBeforeTheMonth()
    {
        var id = await _api.CreateStaff("rule");

        // No rule takes effect before January, so appliedRuleId is JSON null.
        Assert.Equal(JsonValueKind.Null, (await MonthRow(2030, 12, id)).GetProperty("appliedRuleId").ValueKind);
        Assert.Equal("2031-01-01", (await MonthRow(2031, 2, id)).GetProperty("appliedRuleEffectiveMonth").GetString());
        // May gets the March rule because the May setting is deleted; September gets the June
        // rule.
        Assert.Equal("2031-03-01", (await MonthRow(2031, 5, id)).GetProperty("appliedRuleEffectiveMonth").GetString());
        Assert.Equal("2031-06-01", (await MonthRow(2031, 9, id)).GetProperty("appliedRuleEffectiveMonth").GetString());
    }

    [Fact]
    public async Task StaffDetail_ShowsEveryDayOfTheMonthOrNotFound()
    {
        var id = await _api.CreateStaff("detail");
        await Mark(Entry(id, "2031-02-10", "ABSENT"), Entry(id, "2031-02-11", "PRESENT"));

        var data = await _api.Ok("api/StaffAttendance/GetStaffDetail", new { staffId = id, payrollYear = 2031, payrollMonth = 2 });

        var days = data.GetProperty("days").EnumerateArray().ToList();
        // February has 28 days and gets one entry per day. Index 9 is the 10th.
        Assert.Equal((28, "ABSENT"), (days.Count, days[9].GetProperty("status").GetString()));
        // February falls under the January rule with 3 allowed absences, so a single absence earns
        // the bonus.
        Assert.Equal((1, 1, 3, true), (data.GetProperty("totalPresentDays").GetInt32(), data.GetProperty("totalAbsentDays").GetInt32(),
            data.GetProperty("allowedAbsentDays").GetInt32(), data.GetProperty("bonusEarned").GetBoolean()));
        // An unknown staff id answers 404.
        Assert.Equal("Staff is not found.", await _api.Fails(HttpStatusCode.NotFound, "api/StaffAttendance/GetStaffDetail", new { staffId = 999999, payrollYear = 2031, payrollMonth = 2 }));
    }
}
