/*
 * Supplies the current time in the Asia/Yangon zone, converted from UTC afresh on each read.
 */
namespace Shared.Base
{
    public interface IBaseService
    {
        DateTime CurrentMyanmarDateTime { get; }
    }

    public class BaseService : IBaseService
    {
        public DateTime CurrentMyanmarDateTime =>
            TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Asia/Yangon");
    }
}
