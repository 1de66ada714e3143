using Database.AppDbContextModels;
using Microsoft.EntityFrameworkCore;

namespace Domain.Features.SerialTrackerFeatures
{
    /// <summary>
    /// Keeps the last number issued for each prefix in the SerialTrackers table; a code is the
    /// prefix followed by that number padded to four digits, e.g. PU0001.
    /// </summary>
    public class SerialTrackerService : ISerialTrackerService
    {
        private const int MaxAttempts = 1000;

        private readonly AppDbContext _context;

        public SerialTrackerService(AppDbContext context)
        {
            _context = context;
        }

        public async Task<string> GenerateUniqueSerialCodeAsync(string prefix, Func<string, Task<bool>> exists)
        {
            var tracker = await _context.SerialTrackers.FirstOrDefaultAsync(x => x.Prefix == prefix);
            if (tracker == null)
            {
                tracker = new SerialTracker { Prefix = prefix, LastNumber = 0 };
                await _context.SerialTrackers.AddAsync(tracker);
            }

            // Codes that the caller reports as taken are stepped past, so a row written by other
            // means never gets its code issued twice.
            for (var attempt = 0; attempt < MaxAttempts; attempt++)
            {
                tracker.LastNumber++;
                var code = $"{prefix}{tracker.LastNumber:D4}";
                if (!await exists(code))
                {
                    await _context.SaveChangesAsync();
                    return code;
                }
            }

            return string.Empty;
        }
    }
}
