/*
 * Page that signs an authenticated user out of the default scheme and redirects to the LoginPage
 * page.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace zenvavo.WebLogin
{
    [Authorize]
    public class LogoutPageModel : PageModel
    {
        public async Task<IActionResult> OnGet()
        {
            await HttpContext.SignOutAsync();
            return new RedirectToPageResult("LoginPage");
        }
    }
}
