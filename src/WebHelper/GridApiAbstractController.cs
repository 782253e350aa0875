/*
 * Base for grid API controllers that keeps the injected cache and configuration and reads the
 * caller's name identifier claim once, at construction.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;

namespace zenvavo.WebHelper
{
    public class GridApiAbstractController : ControllerBase
    {
        protected IConfiguration _configuration;
        protected IMemoryCache _memoryCache;
        public GridApiAbstractController(IHttpContextAccessor httpContextAccessor, IMemoryCache memoryCache, IConfiguration configuration)
        {
            _memoryCache = memoryCache;
            _httpContextAccessor = httpContextAccessor;
            // UserName is null when there is no HTTP context, no user, or no NameIdentifier claim.
            UserName = _httpContextAccessor?.HttpContext?.User?.FindFirst(System.Security.Claims.ClaimTypes.NameIdentifier)?.Value;
            _configuration = configuration;
        }
        protected IHttpContextAccessor _httpContextAccessor { get; }
        public string? UserName { get; }
    }
}
