/*
 * Action filter that logs any exception an action threw through the dashboard middleware's console
 * logger. It leaves the exception unhandled, so it still propagates.
 */
using Microsoft.AspNetCore.Mvc.Filters;

namespace zenvavo.WebHelper.Middleware
{
    public class HttpResponseExceptionFilter : IActionFilter, IOrderedFilter
    {
        public int Order { get; } = int.MaxValue - 10;
            
        public void OnActionExecuting(ActionExecutingContext context) { }

        public void OnActionExecuted(ActionExecutedContext context)
        {
            var exception = context.Exception;

            if (exception != null)
            {
                DashboardLoggingExceptionMiddleware.LogError(exception);
            }
        }
    }
}
