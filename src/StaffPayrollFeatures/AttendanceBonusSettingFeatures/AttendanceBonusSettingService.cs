/*
 * Finds the attendance bonus setting in force for a payroll month, reading only rows not flagged
 * as deleted.
 */
using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures
{
    public class AttendanceBonusSettingService : IAttendanceBonusSettingService
    {
        private readonly AppDbContext _context;

        public AttendanceBonusSettingService(AppDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Month must be 1 to 12, or building the DateOnly throws.
        /// </summary>
        public async Task<AttendanceBonusSettingResponseModel?> GetRuleForMonthAsync(int year, int month)
        {
            // The rule in force is the latest one that took effect on or before the month.
            var monthStart = new DateOnly(year, month, 1);
            // With settings effective in months 3 and 6 of a year, asking for month 5 picks the
            // month-3 setting. Two settings that share an EffectiveMonth are settled by the higher
            // Id, and when no earlier setting exists the result is null.
            return await _context.AttendanceBonusSettings
                .Where(x => !x.DelFg && x.EffectiveMonth <= monthStart)
                .OrderByDescending(x => x.EffectiveMonth)
                .ThenByDescending(x => x.Id)
                .Select(x => new AttendanceBonusSettingResponseModel
                {
                    Id = x.Id,
                    EffectiveMonth = x.EffectiveMonth,
                    AllowedAbsentDays = x.AllowedAbsentDays,
                    BonusAmount = x.BonusAmount
                })
                .FirstOrDefaultAsync();
        }
    }
}
