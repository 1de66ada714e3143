/*
 * Tests the salary payout flow for one payroll month. GetDetail previews the figures, Calculate
 * saves a payroll row, and PayOut settles it. StaffWithMonth builds a staff member whose figures
 * give the net payable worked out in its summary, and the tests compare the endpoints' answers
 * with the rows left behind. The order of calls matters. PayOut is refused until Calculate has
 * run, and again if the inputs change after it. Once the month is paid, Calculate is refused too.
 */
using Database.AppDbContextModels;
using System.Net;
using System.Text.Json;

namespace EnterpriseApplications.Tests;

/// <summary>
/// Payroll month January 2031 (31 days); the bonus rule allows one absent day and pays 10000.
/// </summary>
public class SalaryPayoutTests : IClassFixture<ApiFixture>
{
    private readonly ApiFixture _api;

    public SalaryPayoutTests(ApiFixture api)
    {
        _api = api;
        // The single bonus rule is seeded on the first test only and shared by the rest of the
        // class.
        if (!_api.Query(db => db.AttendanceBonusSettings.Any()))
        {
            _api.Seed(new AttendanceBonusSetting { EffectiveMonth = new DateOnly(2031, 1, 1), AllowedAbsentDays = 1, BonusAmount = 10000 });
        }
    }

    private static object January(int staffId) => new { staffId, year = 2031, month = 1 };

    /// <summary>
    /// The benefit is entered in the previous month but targets the payroll month, and it still
    /// counts towards that month.
    /// </summary>
    private static StaffBenefit Benefit(int staffId, decimal amount) => new()
    {
        StaffId = staffId, Amount = amount, PayoutFrequency = "MONTHLY_CLEARING", EntryDate = new DateOnly(2030, 12, 28), TargetMonth = "2031-01"
    };

    /// <summary>
    /// 3 absent days with 1 allowed (20000 docked), benefit 15000, deduction 5000 and an advance
    /// of 40000 repaid at 30000 a month: NetPayable 310000 - 20000 + 15000 - 5000 - 30000 = 270000.
    /// </summary>
    private async Task<int> StaffWithMonth(string name, decimal advance = 40000)
    {
        // The staff member joined before the month, so no proration applies and the full 310000
        // base is used.
        var id = await _api.CreateStaff(name, "2030-12-01", 310000);
        // One present and three absent days are marked. With one absence allowed, two days are
        // docked and the bonus is lost.
        await _api.Ok("api/StaffAttendance/MarkAttendanceBatch", new
        {
            entries = new[] { "2031-01-05", "2031-01-06", "2031-01-07", "2031-01-08" }
                .Select((date, i) => new { staffId = id, attendanceDate = date, status = i == 0 ? "PRESENT" : "ABSENT" })
        });
        // The advance of 40000 repays 30000 a month, so this month takes 30000 and leaves 10000
        // owed.
        _api.Seed(Benefit(id, 15000),
            new StaffDeduction { StaffId = id, Amount = 5000, PayoutFrequency = "MONTHLY_CLEARING", EntryDate = new DateOnly(2031, 1, 10) },
            new StaffSalaryAdvance { StaffId = id, MonthlyRepaymentAmount = 30000, RemainingAmount = advance });
        return id;
    }

    private static decimal Dec(JsonElement data, string name) => data.GetProperty(name).GetDecimal();

    [Fact]
    public async Task Detail_ComputesTheMonthsFigures()
    {
        var id = await StaffWithMonth("detail");

        var data = await _api.Ok("api/SalaryPayout/GetDetail", January(id));

        // A day is worth 310000 / 31 = 10000, so two docked days give 20000. Three absences exceed
        // the one allowed, so the bonus is 0.
        Assert.Equal((310000m, 3, 20000m, 0m), (Dec(data, "baseSalaryUsed"), data.GetProperty("totalAbsentDays").GetInt32(), Dec(data, "absenceDeduction"), Dec(data, "attendanceBonus")));
        // advanceOwed shows the 40000 outstanding before this month's 30000 repayment.
        Assert.Equal((15000m, 5000m, 30000m, 40000m, 270000m), (Dec(data, "totalBenefits"), Dec(data, "totalDeductions"), Dec(data, "advanceDeduction"), Dec(data, "advanceOwed"), Dec(data, "netPayable")));
        // Before Calculate the month is PENDING: it can be calculated but not paid out.
        Assert.Equal(("PENDING", true, false), (data.GetProperty("paymentStatus").GetString(), data.GetProperty("canCalculate").GetBoolean(), data.GetProperty("canPayOut").GetBoolean()));
    }

    [Fact]
    public async Task Detail_ProratesMidMonthJoinerAndPaysBonusWithinAllowance()
    {
        // A history in force from before the 1st with a join date on the 11th: 21 of 31 days.
        _api.Seed(new Staff { StaffCode = "X0001", Name = "prorated", Gender = "", Nrc = "", Position = "Clerk", Phone = "", Address = "", JoinDate = new DateOnly(2031, 1, 11) });
        var prorated = _api.Query(db => db.Staff.Single(x => x.Name == "prorated").Id);
        _api.Seed(new StaffJobHistory { StaffId = prorated, Position = "Clerk", BaseSalary = 310000, EffectiveStartDate = new DateOnly(2030, 12, 1) });
        // This staff member has a single absence, within the one allowed.
        var bonus = await _api.CreateStaff("bonus", "2030-12-01", 310000);
        await _api.Ok("api/StaffAttendance/MarkAttendanceBatch", new { entries = new[] { new { staffId = bonus, attendanceDate = "2031-01-05", status = "ABSENT" } } });

        var proratedData = await _api.Ok("api/SalaryPayout/GetDetail", January(prorated));
        var bonusData = await _api.Ok("api/SalaryPayout/GetDetail", January(bonus));

        // 21 of 31 days of 310000 gives 210000, and with no other items the net is the same
        // amount.
        Assert.Equal((true, 21, 210000m, 210000m), (proratedData.GetProperty("isProrated").GetBoolean(), proratedData.GetProperty("proratedRemainingDays").GetInt32(), Dec(proratedData, "baseSalaryUsed"), Dec(proratedData, "netPayable")));
        // An absence within the allowance docks nothing and adds the 10000 bonus: 310000 + 10000 =
        // 320000.
        Assert.Equal((10000m, 0m, 320000m), (Dec(bonusData, "attendanceBonus"), Dec(bonusData, "absenceDeduction"), Dec(bonusData, "netPayable")));
    }

    [Fact]
    public async Task Calculate_SavesTheRowOrRefusesWithoutJobHistory()
    {
        var id = await StaffWithMonth("calculate");
        var noHistory = await _api.CreateStaff("no-history", "2031-01-15");

        var data = await _api.Ok("api/SalaryPayout/Calculate", January(id));

        var row = _api.Query(db => db.StaffPayrolls.Single(x => x.StaffId == id));
        // The saved row holds the same 270000 net and 30000 repayment that GetDetail previews, and
        // it becomes payable.
        Assert.Equal(("CALCULATED", 270000m, 30000m), (row.PaymentStatus, row.NetPayable, row.AdvanceDeduction));
        Assert.True(data.GetProperty("canPayOut").GetBoolean());
        // The refusal message names the job history, and no payroll row is left for that staff
        // member.
        Assert.Contains("(Job History)", await _api.Fails(HttpStatusCode.BadRequest, "api/SalaryPayout/Calculate", January(noHistory)));
        Assert.False(_api.Query(db => db.StaffPayrolls.Any(x => x.StaffId == noHistory)));
    }

    [Fact]
    public async Task PayOut_OnlyAfterCalculate_SettlesBenefitsDeductionsAndAdvances()
    {
        var id = await StaffWithMonth("payout");
        // A second advance owes 3000 at 5000 a month. Only the 3000 remaining is taken, so
        // repayments total 33000 and the net drops from 270000 to 267000.
        _api.Seed(new StaffSalaryAdvance { StaffId = id, MonthlyRepaymentAmount = 5000, RemainingAmount = 3000 });
        // PayOut before Calculate is refused, and the message is kept to compare later.
        var mustCalculate = await _api.Fails(HttpStatusCode.BadRequest, "api/SalaryPayout/PayOut", January(id));

        await _api.Ok("api/SalaryPayout/Calculate", January(id));
        var data = await _api.Ok("api/SalaryPayout/PayOut", January(id));

        var payroll = _api.Query(db => db.StaffPayrolls.Single(x => x.StaffId == id));
        Assert.Equal(("PAID", 267000m), (data.GetProperty("paymentStatus").GetString(), payroll.NetPayable));
        // PayOut marks the benefit settled and links the deduction to the payroll row.
        Assert.True(_api.Query(db => db.StaffBenefits.Single(x => x.StaffId == id)).IsSettled);
        Assert.Equal(payroll.Id, _api.Query(db => db.StaffDeductions.Single(x => x.StaffId == id)).PayrollId);
        var advances = _api.Query(db => db.StaffSalaryAdvances.Where(x => x.StaffId == id).OrderBy(x => x.Id).ToList());
        // The first advance goes from 40000 to 10000 and stays open. The second is cleared to 0
        // and settled. The repayments recorded for the payroll sum to 33000.
        Assert.Equal((10000m, false, 0m, true), (advances[0].RemainingAmount, advances[0].IsSettled, advances[1].RemainingAmount, advances[1].IsSettled));
        Assert.Equal(33000m, _api.Query(db => db.StaffAdvanceRepayments.Where(x => x.PayrollId == payroll.Id).Sum(x => x.Amount)));

        Assert.Contains("'တွက်ချက်မည်' ဖြင့်", mustCalculate);
        // Once the month is paid, PayOut answers the same refusal it gave before Calculate, and
        // Calculate itself is refused.
        Assert.Equal(mustCalculate, await _api.Fails(HttpStatusCode.BadRequest, "api/SalaryPayout/PayOut", January(id)));
        Assert.Contains("ထုတ်ပေးပြီးဖြစ်၍", await _api.Fails(HttpStatusCode.BadRequest, "api/SalaryPayout/Calculate", January(id)));
    }

    [Fact]
    public async Task PayOut_AfterAChangeSinceCalculate_SettlesNothing()
    {
        var id = await StaffWithMonth("changed");
        await _api.Ok("api/SalaryPayout/Calculate", January(id));
        // Adding a benefit after Calculate changes the month's inputs.
        _api.Seed(Benefit(id, 1000));

        Assert.Contains("ပြောင်းလဲသွားပါသည်", await _api.Fails(HttpStatusCode.BadRequest, "api/SalaryPayout/PayOut", January(id)));

        // The refused PayOut leaves everything as it was: still CALCULATED, no benefit settled,
        // and the advance still owing 40000.
        Assert.Equal("CALCULATED", _api.Query(db => db.StaffPayrolls.Single(x => x.StaffId == id)).PaymentStatus);
        Assert.False(_api.Query(db => db.StaffBenefits.Any(x => x.StaffId == id && x.IsSettled)));
        Assert.Equal(40000m, _api.Query(db => db.StaffSalaryAdvances.Single(x => x.StaffId == id)).RemainingAmount);
    }

    [Fact]
    public async Task List_ShowsEachStaffsOwnFiguresAndActions()
    {
        var first = await StaffWithMonth("list-1", advance: 40000);
        // Only the second staff member is calculated and paid. Their advance of 90000 loses 30000,
        // leaving 60000.
        var second = await StaffWithMonth("list-2", advance: 90000);
        await _api.Ok("api/SalaryPayout/Calculate", January(second));
        await _api.Ok("api/SalaryPayout/PayOut", January(second));

        var data = await _api.Ok("api/SalaryPayout/getAllPaginated", new { year = 2031, month = 1, pageSetting = new { searchText = "list-" } });

        var rows = data.GetProperty("dataList").EnumerateArray().ToDictionary(x => x.GetProperty("staffId").GetInt32());
        // The unpaid row shows the same preview figures GetDetail gives for a fresh
        // StaffWithMonth.
        Assert.Equal((40000m, 270000m, 15000m, "PENDING", true), (Dec(rows[first], "advanceOwed"), Dec(rows[first], "netPayable"),
            Dec(rows[first], "totalBenefits"), rows[first].GetProperty("paymentStatus").GetString(), rows[first].GetProperty("canCalculate").GetBoolean()));
        var detail = await _api.Ok("api/SalaryPayout/GetDetail", January(second));
        // For the paid staff member, the list must agree with GetDetail on every money figure.
        foreach (var figure in new[] { "advanceOwed", "netPayable", "totalBenefits", "totalDeductions", "advanceDeduction" })
        {
            Assert.Equal(Dec(detail, figure), Dec(rows[second], figure));
        }
        // After payment, advanceOwed shows the 60000 left, and the row cannot be paid out again.
        Assert.Equal((60000m, "PAID", false), (Dec(rows[second], "advanceOwed"), rows[second].GetProperty("paymentStatus").GetString(), rows[second].GetProperty("canPayOut").GetBoolean()));
    }
}
