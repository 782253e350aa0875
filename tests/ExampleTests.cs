/*
 * Runs the example site in memory through WebApplicationFactory and checks it end to end over
 * HTTP: the grid API's filtering, sorting and paging, each login error message, sign-in and
 * sign-out redirects, the user name on pages, and the 500 answer and logging for a missing items
 * file. Clients do not follow redirects, so the tests read the Location header instead. Login
 * first fetches the form to copy its antiforgery token, which the post needs.
 */
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Stubs;
using zenvavo.WebLogin;
using Xunit;

namespace Tests
{
    public class ExampleTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> _factory;

        public ExampleTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// With automatic redirects off, 302 answers stay visible; the client still keeps cookies,
        /// so a sign-in lasts across later calls on the same client.
        /// </summary>
        private HttpClient Client(WebApplicationFactory<Program>? factory = null) =>
            (factory ?? _factory).CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        private static async Task<HttpResponseMessage> Login(HttpClient client, string login, string password)
        {
            var page = await client.GetStringAsync("/LoginPage");
            // The token is taken from the hidden input the Razor form renders; without it the post
            // is rejected.
            var token = Regex.Match(page, "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            return await client.PostAsync("/LoginPage", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["__RequestVerificationToken"] = token, ["Login"] = login, ["Password"] = password
            }));
        }

        /// <summary>
        /// Takes the text of the first &lt;p&gt;...&lt;/p&gt; on the returned page as the shown
        /// error.
        /// </summary>
        private static async Task<string> LoginError(HttpClient client, string login, string password) =>
            Regex.Match(await (await Login(client, login, password)).Content.ReadAsStringAsync(), "<p>(.*)</p>").Groups[1].Value;

        /// <summary>
        /// Location may be relative, so it is resolved against a fixed base and only the path is
        /// kept.
        /// </summary>
        private static string Target(HttpResponseMessage response) =>
            new Uri(new Uri("http://localhost"), response.Headers.Location!).AbsolutePath;

        [Fact]
        public async Task GridAnswersFilteredSortedPage()
        {
            // Filtering on price > 1 leaves four items (totalCount 4); sorting by price
            // descending, then skipping 1 and taking 2, gives the second and third, priced 3.2 and
            // 2.4.
            var sort = Uri.EscapeDataString("[{\"selector\":\"price\",\"desc\":true}]");
            var filter = Uri.EscapeDataString("[\"price\",\">\",1]");
            var json = await Client().GetStringAsync(
                $"/api/items/GetData?key=example-key-2&skip=1&take=2&sort={sort}&filter={filter}&requireTotalCount=true");
            Assert.Equal("{\"data\":[{\"id\":2,\"name\":\"Notebook\",\"price\":3.2},{\"id\":5,\"name\":\"Folder\",\"price\":2.4}],\"totalCount\":4}", json);
        }

        [Fact]
        public async Task LoginShowsEachError()
        {
            var client = Client();
            var page = await client.GetStringAsync("/LoginPage");
            Assert.Contains("<title>Authorization</title>", page);
            Assert.Contains("<h1>Log into your profile</h1>", page);
            // A missing login is reported even when a password is given, and a missing password
            // even when the login is known.
            Assert.Equal("login not set", await LoginError(client, "", "x"));
            Assert.Equal("password not set", await LoginError(client, "alice", ""));
            Assert.Equal("login or password incorrect", await LoginError(client, "alice", "wrong"));

            var response = await Login(client, "alice", "alice-password");
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/", Target(response));
            Assert.Contains(response.Headers.GetValues("Set-Cookie"), cookie => cookie.StartsWith(".AspNetCore.Cookies="));

            // An empty configuration has no AppConfiguration:Users, so the authorization throws
            // and the page shows the service error.
            var unreachable = _factory.WithWebHostBuilder(builder => builder.ConfigureTestServices(services =>
                services.AddSingleton<ILoginAuthorization>(new ConfigLoginAuthorization(new ConfigurationBuilder().Build()))));
            Assert.Equal("authorization service error", await LoginError(Client(unreachable), "alice", "alice-password"));
        }

        [Fact]
        public async Task PagesShowUserName()
        {
            var client = Client();
            // Before sign-in, the root redirects to LoginPage, the LoginPath set in Program.
            Assert.Equal("/LoginPage", Target(await client.GetAsync("/")));
            await Login(client, "alice", "alice-password");
            Assert.Contains("<p>alice</p>", await client.GetStringAsync("/"));
            // /Home reaches HomeController.Index through the default route.
            Assert.Contains("<p>alice</p>", await client.GetStringAsync("/Home"));
        }

        [Fact]
        public async Task LogoutAsksForLoginAgain()
        {
            var client = Client();
            await Login(client, "alice", "alice-password");
            // LogoutPage answers with a redirect to LoginPage, and after it the same client's
            // cookie no longer opens the root.
            Assert.Equal("/LoginPage", Target(await client.GetAsync("/LogoutPage")));
            Assert.Equal("/LoginPage", Target(await client.GetAsync("/")));
        }

        [Fact]
        public async Task MissingItemsFileIsLoggedAndAnswers500()
        {
            // UseSetting overrides ItemsFile for this factory only, pointing it at a file that
            // does not exist.
            var missing = _factory.WithWebHostBuilder(builder => builder.UseSetting("AppConfiguration:ItemsFile", "missing.json"));
            var console = Console.Out;
            var log = new StringWriter();
            // Console output is captured to count the logged exceptions and restored in finally;
            // swapping the process-wide Console works because the assembly disables test
            // parallelization.
            Console.SetOut(log);
            try
            {
                var response = await Client(missing).GetAsync("/api/items/GetData?key=example-key-1");
                Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                Assert.Equal("application/json", response.Content.Headers.ContentType!.MediaType);
                Assert.Equal("{\"StatusCode\":500,\"Message\":\"Internal Server Error\"}", await response.Content.ReadAsStringAsync());
            }
            finally
            {
                Console.SetOut(console);
            }
            // Once by HttpResponseExceptionFilter, once by DashboardLoggingExceptionMiddleware.
            Assert.Equal(2, Regex.Matches(log.ToString(), "System.IO.FileNotFoundException:").Count);
        }
    }
}
