namespace Shared.Models
{
    /// <summary>
    /// Bound from the "CustomSetting" section of appsettings.json for BaseController.
    /// </summary>
    public class CustomSettingModel
    {
    }
}
