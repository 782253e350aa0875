/*
 * Catches exceptions thrown further down the request pipeline, writes them to the console, and
 * answers with a JSON 500 body that carries only a fixed message. The static LogError overloads
 * are also called by the action filter and by the unhandled-exception handler, so those reports go
 * to the same console output.
 */
using System;
using Microsoft.AspNetCore.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace zenvavo.WebHelper.Middleware
{
    public class DashboardLoggingExceptionMiddleware
    {
        private readonly RequestDelegate _next;
        public static string LogCategory { get; set; }
        public static string LogProject { get; set; }
        
        public static string LogName { get; set; }
        public DashboardLoggingExceptionMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task InvokeAsync(HttpContext httpContext)
        {
            try
            {
                // Only exceptions raised while awaiting the rest of the pipeline reach the catch
                // below.
                await _next(httpContext);
            }
            catch (Exception ex)
            {
                LogError(ex);
                await HandleExceptionAsync(httpContext, ex);
            }
        }

        private static async Task HandleExceptionAsync(HttpContext context, Exception exception)
        {
            context.Response.ContentType = "application/json";
            context.Response.StatusCode = StatusCodes.Status500InternalServerError;
            // The body is the serialized ErrorDetails, for example
            // {"StatusCode":500,"Message":"Internal Server Error"}, with property names kept as
            // declared.
            await context.Response.WriteAsync(new ErrorDetails()
            {
                StatusCode = context.Response.StatusCode,
                Message = "Internal Server Error" // Exception message shoudn't be reveal to client due to security reasons!
            }.ToString());
        }
        
        public static void LogError(Exception ex)
        {
            Console.WriteLine(ex);
        }

        public static void LogError(string message)
        {
            Console.WriteLine(message);
        }

        // OnExit event for handle unexcepted crash
        public static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Suits AppDomain.UnhandledException. ExceptionObject is typed as object, so values
            // that are not Exceptions are skipped.
            if (e?.ExceptionObject is Exception ex)
            {
                LogError(ex);
            }
        }

        public class ErrorDetails
        {
            public int StatusCode { get; set; }
            public string Message { get; set; }

            public override string ToString()
            {
            
                return JsonSerializer.Serialize(this);
            }
        }
    }
}
