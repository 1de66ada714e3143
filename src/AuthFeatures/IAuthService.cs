/*
 * Login contract that the controller depends on and AuthService implements.
 */
using System.Threading.Tasks;

namespace Domain.Features.AuthFeatures
{
    public interface IAuthService
    {
        Task<LoginResponseModel> LoginAsync(LoginRequestModel request);
    }
}
