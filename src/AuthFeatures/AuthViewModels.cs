/*
 * Request and response shapes for login: the request carries the credentials, and the response
 * carries a success flag, a message and two tokens.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.AuthFeatures
{
    public class LoginRequestModel
    {
        /// <summary>
        /// Required rejects empty strings by default, so the empty-string defaults on these
        /// properties do not pass validation.
        /// </summary>
        [Required(ErrorMessage = "Username is required.")]
        public string Username { get; set; } = string.Empty;

        [Required(ErrorMessage = "Password is required.")]
        public string Password { get; set; } = string.Empty;
    }

    public class LoginResponseModel
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; } = string.Empty;
        public string Token { get; set; } = string.Empty;
        public string RefreshToken { get; set; } = string.Empty;
    }
}
