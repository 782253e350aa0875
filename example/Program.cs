/*
 * Builds the example site: MVC controllers with an exception filter, Razor pages, cookie sign-in
 * backed by the configured-users authorization, and a key check on /api paths only. The logging
 * middleware is registered first so that it wraps every later step, and authentication has to run
 * before authorization so that [Authorize] sees the signed-in user.
 */
using Microsoft.AspNetCore.Authentication.Cookies;
using Stubs;
using zenvavo.WebHelper.Middleware;
using zenvavo.WebLogin;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddMemoryCache();
builder.Services.AddHttpContextAccessor();
builder.Services.AddControllersWithViews(options => options.Filters.Add<HttpResponseExceptionFilter>());
builder.Services.AddRazorPages();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(options => options.LoginPath = "/LoginPage");
builder.Services.AddSingleton<ILoginAuthorization, ConfigLoginAuthorization>();
AppDomain.CurrentDomain.UnhandledException += DashboardLoggingExceptionMiddleware.CurrentDomain_UnhandledException;

var app = builder.Build();
app.UseMiddleware<DashboardLoggingExceptionMiddleware>();
// Only the grid API asks for a key; the pages do not.
app.UseWhen(context => context.Request.Path.StartsWithSegments("/api"),
    api => api.UseMiddleware<ApiMultipleUserKeyValidatorsMiddleware>());
app.UseAuthentication();
app.UseAuthorization();
app.MapRazorPages();
app.MapControllerRoute("default", "{controller}/{action=Index}");
app.Run();
