/*
 * Razor Pages base that puts the caller's name identifier claim, or an empty string, into
 * ViewData["UserName"] before each page handler runs.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace zenvavo.WebHelper
{
    public abstract class NamedAbstractPageModel : PageModel
    {
        public override void OnPageHandlerExecuting(PageHandlerExecutingContext context)
        {
            base.OnPageHandlerExecuting(context);
            // The value is set before the handler, so the handler can read or overwrite it.
            ViewData["UserName"] = ContextUserName;
        }

        public string ContextUserName => HttpContextAccessor?.HttpContext?.User?.FindFirst(ClaimTypes.NameIdentifier)?.Value ?? "";
        
        public NamedAbstractPageModel(IHttpContextAccessor httpContextAccessor)
        {
            HttpContextAccessor = httpContextAccessor;
        }

        private IHttpContextAccessor HttpContextAccessor { get; }
    }
}
