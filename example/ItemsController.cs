/*
 * Defines the grid record and an API controller under api/items that reads its records from a JSON
 * file. GetDataDb is the load step its cached base class calls, and Items is the cache name it
 * gives that class.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using zenvavo.WebHelper;

namespace Example
{
    public class Item
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
        public decimal Price { get; set; }
    }

    [Route("api/items/[action]")]
    public class ItemsController : GridApiCachedController<Item>
    {
        public ItemsController(IHttpContextAccessor httpContextAccessor, IMemoryCache memoryCache, IConfiguration configuration) :
            base(httpContextAccessor, memoryCache, configuration)
        {
        }

        public override string GridMemoryCacheName => "Items";

        protected override IEnumerable<Item> GetDataDb()
        {
            // The path comes from AppConfiguration:ItemsFile; a missing file throws
            // FileNotFoundException, which the example tests expect to end as a logged 500 answer.
            var json = System.IO.File.ReadAllText(_configuration.GetSection("AppConfiguration")["ItemsFile"]!);
            // Web defaults match property names regardless of case, so JSON keys such as id and
            // price fill Id and Price.
            return JsonSerializer.Deserialize<List<Item>>(json, new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
        }
    }
}
