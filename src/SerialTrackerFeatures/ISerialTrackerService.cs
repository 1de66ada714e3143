namespace Domain.Features.SerialTrackerFeatures
{
    public interface ISerialTrackerService
    {
        /// <summary>
        /// Returns the prefix followed by the next free running number, skipping any code that
        /// <paramref name="exists"/> reports as taken, or an empty string when no code could be made.
        /// </summary>
        Task<string> GenerateUniqueSerialCodeAsync(string prefix, Func<string, Task<bool>> exists);
    }
}
