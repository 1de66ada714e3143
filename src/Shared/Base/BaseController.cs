/*
 * Gives controllers one way to read the request body and to turn a service Result into an HTTP
 * response. OnActionExecuting runs before each action and stores the first argument bound as a
 * JsonElement. The action then calls GetData for its model and passes the service's Result to
 * Execute.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Options;
using Shared.Models;
using System.Text.Json;

namespace Shared.Base
{
    /// <summary>
    /// Actions bind the body as an unused object; GetData reads that same bound payload as the
    /// type the action needs.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    public abstract class BaseController : ControllerBase, IActionFilter
    {
        private JsonElement _payload;

        protected BaseController(IOptionsMonitor<CustomSettingModel> setting)
        {
        }

        void IActionFilter.OnActionExecuting(ActionExecutingContext context)
        {
            _payload = context.ActionArguments.Values.OfType<JsonElement>().FirstOrDefault();
        }

        void IActionFilter.OnActionExecuted(ActionExecutedContext context)
        {
        }

        protected T GetData<T>()
        {
            // An action with no JsonElement argument leaves the payload at its default, so GetData
            // answers default, for example 0 for int.
            return _payload.ValueKind == JsonValueKind.Undefined
                ? default!
                : _payload.Deserialize<T>(JsonSerializerOptions.Web)!;
        }

        protected IActionResult Execute<T>(Result<T> result)
        {
            // ValidationError and BadRequest both fall to the last arm and become 400.
            return result.Type switch
            {
                EnumRespType.Success => Ok(result),
                EnumRespType.NotFound => NotFound(result),
                EnumRespType.DuplicateRecord => Conflict(result),
                _ => BadRequest(result)
            };
        }
    }
}
