// ReSharper disable CheckNamespace

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace zenvavo.WebHelper.Middleware
{
    /// <inheritdoc />
    /// <summary>
    /// Custom Middleware class for Web API Security using User Key.
    /// </summary>
    public class ApiMultipleUserKeyValidatorsMiddleware 
    {

        private RequestDelegate _next { get; }
        private IConfiguration _configuration { get; }
        /// <summary>
        /// Add defaults before the first request; once the set is built, later additions are not
        /// seen.
        /// </summary>
        public static List<string> DefaultApiKeys { get; } = new List<string>();

        /// <summary>
        /// Static, so all instances share one key set, built from configuration on first use.
        /// </summary>
        public static HashSet<string>? _apiKey { get; set; }

        public HashSet<string> ApiKeys
        {
            get
            {
                if (_apiKey == null)
                {
                    // Filled before it is shared, so a request that comes meanwhile never sees a part of it.
                    var apiKey = new HashSet<string>(DefaultApiKeys);
                    foreach (var value in 
                        _configuration.
                            GetSection("AppConfiguration").
                            GetSection("ApiKeys").GetChildren().
                            Select(c => c.Value ?? ""))
                    {
                        apiKey.Add(value);
                    }
                    _apiKey = apiKey;
                }

                return _apiKey;
            }
        }

        public ApiMultipleUserKeyValidatorsMiddleware(RequestDelegate next, IConfiguration configuration)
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

                    // A missing "key" parameter gives 400; a present but unknown one gives 401.
                    await context.Response.WriteAsync("User Key is missing");

                    return;
                }
            
                // Retrieving the given Key
                var userApiKey = context.Request.Query["key"].ToString();

                // Check to see if the user key is a valid key or not.
                if (!ApiKeys.Contains(userApiKey))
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
