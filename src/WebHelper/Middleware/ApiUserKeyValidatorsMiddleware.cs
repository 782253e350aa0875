// ReSharper disable CheckNamespace

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
// ReSharper disable once UnusedType.Global

namespace zenvavo.WebHelper.Middleware
{
    /// <inheritdoc />
    /// <summary>
    /// Custom Middleware class for Web API Security using User Key.
    /// </summary>
    // ReSharper disable once UnusedType.Global
    public class ApiUserKeyValidatorsMiddleware 
    {

        private RequestDelegate _next { get; }
        private IConfiguration _configuration { get; }

        /// <summary>
        /// Static: the key read from configuration is cached for the process and shared by all
        /// instances.
        /// </summary>
        private static string? _apiKey { get; set; }

        private string ApiKey
        {
            get
            {
                if (string.IsNullOrEmpty(_apiKey))
                {
                    _apiKey = _configuration.GetSection("AppConfiguration")["ApiKey"];
                }

                // Throws on every request with a key until AppConfiguration:ApiKey is set.
                if (string.IsNullOrEmpty(_apiKey))
                {
                    throw new Exception("AppConfiguration.ApiKey not set");
                }
                
                return _apiKey;
            }
        }

        public ApiUserKeyValidatorsMiddleware(RequestDelegate next, IConfiguration configuration)
        {
            _next = next;
            _configuration = configuration;
        }
        
        public async Task Invoke(HttpContext context)
        {

        
            // Only the bare root path skips the key check.
            if (context.Request.Path.Value?.Equals("/") != true)
            {
                // Check to see if the Key is in the request or not.
                if (!context.Request.Query.ContainsKey("key"))
                {
                    context.Response.StatusCode = StatusCodes.Status400BadRequest;

                    await context.Response.WriteAsync("User Key is missing");

                    return;
                }
            
                // Retrieving the given Key
                var userApiKey = context.Request.Query["key"].ToString();

                // Check to see if the user key is a valid key or not.
                if (!userApiKey.Equals(ApiKey))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;

                    await context.Response.WriteAsync("Invalid Key");

                    return;
                }
            }

            // Invoking next middleware in the request pipeline.
            await _next.Invoke(context);
        }
        
        

    }
}
