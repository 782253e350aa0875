// Plain stand-in for the outside authorization (sign-in) service, which is not rebuilt here: it
// compares the login and password with AppConfiguration:Users (login to password) and throws, as an
// unreachable service would, when that section is missing.
using Microsoft.Extensions.Configuration;
using zenvavo.WebLogin;

namespace Stubs
{
    public class ConfigLoginAuthorization : ILoginAuthorization
    {
        private readonly IConfiguration _configuration;

        public ConfigLoginAuthorization(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public Task<bool> Authorize(string login, string password)
        {
            var users = _configuration.GetSection("AppConfiguration:Users");
            if (!users.Exists())
            {
                throw new Exception("Authorization service unreachable: AppConfiguration:Users not set");
            }
            return Task.FromResult(users[login] == password);
        }
    }
}
