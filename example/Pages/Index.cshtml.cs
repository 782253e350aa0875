/*
 * Model of the root page; [Authorize] sends anyone not signed in to the login page.
 */
using Microsoft.AspNetCore.Authorization;
using zenvavo.WebHelper;

namespace Example.Pages
{
    [Authorize]
    public class IndexModel : NamedAbstractPageModel
    {
        public IndexModel(IHttpContextAccessor httpContextAccessor) : base(httpContextAccessor)
        {
        }
    }
}
