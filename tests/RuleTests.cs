/*
 * Tests the WebHelper rules directly, without a server: when the cached grid reloads its data, how
 * both key-checking middlewares answer a missing, wrong or right key and paths outside /api, and
 * the login translation's fallback. The assembly-wide attribute runs all tests one at a time,
 * since the multi-key middleware keeps its key set in a static field that tests reset.
 */
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using zenvavo.WebHelper;
using zenvavo.WebHelper.Middleware;
using zenvavo.WebLogin.Helper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Each load returns the running load count, so the value a call returns shows how many
        /// times GetDataDb has run.
        /// </summary>
        private class Grid : GridApiCachedControllerWithoutAction<int>
        {
            public int Loads;
            public bool UpdateNeeded;

            public Grid(IMemoryCache memoryCache) : base(null!, memoryCache, null!)
            {
            }

            public override string GridMemoryCacheName => "grid";
            protected override IEnumerable<int> GetDataDb() => new[] { ++Loads };
            public override bool CheckIfUpdateNeeded() => UpdateNeeded;
            public void Clear() => ClearGridCache();
        }

        [Fact]
        public void GetRecordsReloadsOnlyWhenAsked()
        {
            var memoryCache = new MemoryCache(new MemoryCacheOptions());
            var grid = new Grid(memoryCache);
            // The first call loads (1) and stores the list under the cache name grid.
            Assert.Equal(1, grid.GetRecords(true)[0]);
            Assert.Equal(1, memoryCache.Get<List<int>>("grid")![0]);
            // The cached list comes back without another load.
            Assert.Equal(1, grid.GetRecords(false)[0]);
            // With the first argument false, a second argument of true forces a reload (2).
            Assert.Equal(2, grid.GetRecords(false, true)[0]);
            // With the first argument true, the second argument does not force a reload, so the
            // value stays 2.
            Assert.Equal(2, grid.GetRecords(true, true)[0]);
            grid.UpdateNeeded = true;
            // CheckIfUpdateNeeded returning true makes the call load again (3).
            Assert.Equal(3, grid.GetRecords(true)[0]);
            grid.UpdateNeeded = false;
            grid.Clear();
            // After ClearGridCache, the next call has to load again (4).
            Assert.Equal(4, grid.GetRecords(true)[0]);
        }

        /// <summary>
        /// Runs one middleware against a bare context whose next step only records being reached;
        /// it returns next when the request passed, otherwise the status code and body written.
        /// </summary>
        private static async Task<string> Call(Func<RequestDelegate, RequestDelegate> middleware, string path, string query = "")
        {
            var context = new DefaultHttpContext();
            context.Request.Path = path;
            context.Request.QueryString = new QueryString(query);
            context.Response.Body = new MemoryStream();
            var passed = false;
            await middleware(_ => { passed = true; return Task.CompletedTask; })(context);
            return passed ? "next" : $"{context.Response.StatusCode} {Encoding.UTF8.GetString(((MemoryStream)context.Response.Body).ToArray())}";
        }

        private static IConfiguration Configuration(string key, string value) =>
            new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { [key] = value }).Build();

        [Fact]
        public async Task MultipleKeysCheckTheKey()
        {
            // Resets the static key set so the middleware builds it again from the configuration
            // below.
            ApiMultipleUserKeyValidatorsMiddleware._apiKey = null;
            // DefaultApiKeys is static as well, and nothing removes this key later in the run.
            ApiMultipleUserKeyValidatorsMiddleware.DefaultApiKeys.Add("default-key");
            // ApiKeys:0 is how configuration names the first element of an ApiKeys array.
            var configuration = Configuration("AppConfiguration:ApiKeys:0", "config-key");
            RequestDelegate Middleware(RequestDelegate next) => new ApiMultipleUserKeyValidatorsMiddleware(next, configuration).Invoke;
            try
            {
                // No key gives 400 and an unknown key 401; a key from the configuration or from
                // DefaultApiKeys passes, and a path outside /api passes without any key.
                Assert.Equal("400 User Key is missing", await Call(Middleware, "/api/items"));
                Assert.Equal("401 Invalid Key", await Call(Middleware, "/api/items", "?key=other"));
                Assert.Equal("next", await Call(Middleware, "/api/items", "?key=config-key"));
                Assert.Equal("next", await Call(Middleware, "/api/items", "?key=default-key"));
                Assert.Equal("next", await Call(Middleware, "/"));

                // Requests that come together while the key set is first built each find the whole set.
                for (var round = 0; round < 1000; round++)
                {
                    ApiMultipleUserKeyValidatorsMiddleware._apiKey = null;
                    var started = 0;
                    var answers = await Task.WhenAll(Enumerable.Range(0, 2).Select(_ => Task.Run(() =>
                    {
                        Interlocked.Increment(ref started);
                        // Both tasks spin until both have started so that their calls overlap as
                        // closely as possible; the 1000 rounds raise the odds of hitting the
                        // moment the set is first built.
                        while (Volatile.Read(ref started) < 2)
                        {
                        }
                        return Call(Middleware, "/api/items", "?key=config-key");
                    })));
                    Assert.All(answers, answer => Assert.Equal("next", answer));
                }
            }
            finally
            {
                // The key set is static: the example's tests build it again from their configuration.
                ApiMultipleUserKeyValidatorsMiddleware._apiKey = null;
            }
        }

        [Fact]
        public async Task OneKeyChecksTheKey()
        {
            var unset = new ConfigurationBuilder().Build();
            // With no AppConfiguration:ApiKey, the single-key middleware throws instead of
            // answering.
            await Assert.ThrowsAsync<Exception>(() => Call(next => new ApiUserKeyValidatorsMiddleware(next, unset).Invoke, "/api/items", "?key=any"));

            var configuration = Configuration("AppConfiguration:ApiKey", "the-key");
            RequestDelegate Middleware(RequestDelegate next) => new ApiUserKeyValidatorsMiddleware(next, configuration).Invoke;
            Assert.Equal("400 User Key is missing", await Call(Middleware, "/api/items"));
            Assert.Equal("401 Invalid Key", await Call(Middleware, "/api/items", "?key=other"));
            Assert.Equal("next", await Call(Middleware, "/api/items", "?key=the-key"));
            Assert.Equal("next", await Call(Middleware, "/"));
        }

        [Fact]
        public void TranslationFallsBackToEmpty()
        {
            var russian = new TranslationLogin(TranslationAbstract.Language.Russian);
            // An unknown key gives an empty string rather than throwing.
            Assert.Equal("Войти", russian["login_button"]);
            Assert.Equal("", russian["unknown"]);
        }
    }
}
