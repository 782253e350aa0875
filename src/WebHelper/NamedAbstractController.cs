/*
 * Base MVC controller that exposes the signed-in user's name identifier claim and copies it into
 * ViewData["UserName"] after every action.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace zenvavo.WebHelper
{
    public abstract class NamedAbstractController : Controller
    {
        public override void OnActionExecuted(ActionExecutedContext context)
        {
            base.OnActionExecuted(context);

            // The value is set after the action but before its result executes, so a returned view
            // still sees it.
            ViewData["UserName"] = ContextUserName;
        }
        /// <summary>
        /// Evaluated on each access, giving an empty string when there is no context, user, or
        /// claim.
        /// </summary>
        public string ContextUserName => HttpContextAccessor?.HttpContext?.User?.FindFirst(ClaimTypes.NameIdentifier)?.Value ?? "";
        public NamedAbstractController(IHttpContextAccessor httpContextAccessor)
        {
            HttpContextAccessor = httpContextAccessor;
        }

        private IHttpContextAccessor HttpContextAccessor { get; }
    }
}
