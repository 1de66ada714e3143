/*
 * Exposes a POST api/auth/login endpoint that hands the JSON body to the injected auth service and
 * turns its result into an HTTP response.
 */
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Domain.Features.AuthFeatures
{
    [ApiController]
    [Route("api/[controller]")]
    public class AuthController : ControllerBase
    {
        private readonly IAuthService _authService;

        public AuthController(IAuthService authService)
        {
            _authService = authService;
        }

        /// <summary>
        /// With [ApiController], a body that fails the Required checks on the request model gets an
        /// automatic 400 before this action runs.
        /// </summary>
        [HttpPost("login")]
        public async Task<IActionResult> Login([FromBody] LoginRequestModel request)
        {
            var result = await _authService.LoginAsync(request);

            // A failed login sends 400 with only the service message; a success sends 200 with the
            // whole response model, tokens included.
            if (!result.IsSuccess)
                return BadRequest(new { message = result.Message });

            return Ok(result);
        }
    }
}
