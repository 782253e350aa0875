/*
 * Serves the Index view for the default route, handing the context accessor to its base class.
 */
using Microsoft.AspNetCore.Mvc;
using zenvavo.WebHelper;

namespace Example
{
    public class HomeController : NamedAbstractController
    {
        public HomeController(IHttpContextAccessor httpContextAccessor) : base(httpContextAccessor)
        {
        }

        public IActionResult Index() => View();
    }
}
