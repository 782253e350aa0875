/*
 * Handles the login form post: checks that both fields are filled, asks the registered
 * ILoginAuthorization, and on success signs the user in with a cookie and redirects to the site
 * root. Each failure returns the same page with Error set to a TranslationLogin message in the
 * configured language.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Configuration;
using zenvavo.WebLogin.Helper;

namespace zenvavo.WebLogin
{
    public class LoginPageModel : PageModel
    {
        private readonly ILoginAuthorization _loginAuthorization;

        public LoginPageModel(ILoginAuthorization loginAuthorization, IConfiguration configuration)
        {
            _loginAuthorization = loginAuthorization;
            // AppConfiguration:Language is Russian or English; Russian when it is not set.
            Enum.TryParse(configuration.GetSection("AppConfiguration")["Language"], out TranslationAbstract.Language language);
            Translation = new TranslationLogin(language);
        }

        public TranslationLogin Translation { get; }

        [BindProperty]
        public string? Login { get; set; }

        [BindProperty]
        public string? Password { get; set; }

        [BindProperty]
        public bool RememberMe { get; set; }

        public string Error { get; private set; } = "";

        public async Task<IActionResult> OnPost()
        {
            // Login is checked before Password, so a form with both empty reports only the missing
            // login.
            if (string.IsNullOrEmpty(Login))
            {
                Error = Translation["loginempty"];
                return Page();
            }
            if (string.IsNullOrEmpty(Password))
            {
                Error = Translation["passwordempty"];
                return Page();
            }

            bool authorized;
            try
            {
                authorized = await _loginAuthorization.Authorize(Login, Password);
            }
            catch (Exception)
            {
                // Any exception from the service, such as an unreachable one, becomes this message
                // instead of an error page.
                Error = Translation["authorizationerror"];
                return Page();
            }
            if (!authorized)
            {
                Error = Translation["loginpassincorrect"];
                return Page();
            }

            // NamedAbstractController, NamedAbstractPageModel and GridApiAbstractController read the
            // user name from the NameIdentifier claim.
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.NameIdentifier, Login) },
                CookieAuthenticationDefaults.AuthenticationScheme);
            // RememberMe sets IsPersistent, which decides whether the cookie outlives the browser
            // session.
            await HttpContext.SignInAsync(new ClaimsPrincipal(identity), new AuthenticationProperties { IsPersistent = RememberMe });
            return Redirect("~/");
        }
    }
}
