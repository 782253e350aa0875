// Stand-in for the NuGet package DevExtreme.AspNet.Data, which the registry here does not serve.
// Only what WebHelper calls: the load options, their parser and a loader that filters, counts,
// sorts and pages a list in memory. No grouping, summaries or select.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DevExtreme.AspNet.Data
{
    public class SortingInfo
    {
        public string Selector { get; set; } = "";
        public bool Desc { get; set; }
    }

    public class DataSourceLoadOptionsBase
    {
        public int Skip { get; set; }
        public int Take { get; set; }
        public bool RequireTotalCount { get; set; }
        public SortingInfo[]? Sort { get; set; }

        /// <summary>
        /// ["selector", "op", value], or conditions joined by "and" / "or".
        /// </summary>
        public JsonElement? Filter { get; set; }
    }

    public class LoadResult
    {
        [JsonPropertyName("data")]
        public IEnumerable Data { get; set; } = Array.Empty<object>();

        /// <summary>
        /// -1 unless RequireTotalCount was set.
        /// </summary>
        [JsonPropertyName("totalCount")]
        public int TotalCount { get; set; } = -1;
    }

    public static class DataSourceLoader
    {
        public static LoadResult Load<T>(IEnumerable<T> source, DataSourceLoadOptionsBase options)
        {
            var filter = options.Filter;
            // Filtered once, so that counting and paging do not run the filter again.
            IEnumerable<T> list = filter == null ? source : source.Where(item => Matches(item!, filter.Value)).ToList();
            var result = new LoadResult();
            if (options.RequireTotalCount)
            {
                result.TotalCount = list.Count();
            }

            IOrderedEnumerable<T>? ordered = null;
            var comparer = Comparer<object?>.Create(Compare);
            foreach (var sort in options.Sort ?? Array.Empty<SortingInfo>())
            {
                var property = Property(typeof(T), sort.Selector);
                Func<T, object?> key = item => property.GetValue(item);
                ordered = ordered == null
                    ? sort.Desc ? list.OrderByDescending(key, comparer) : list.OrderBy(key, comparer)
                    : sort.Desc ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer);
            }
            list = ordered ?? list;

            if (options.Skip > 0)
            {
                list = list.Skip(options.Skip);
            }
            if (options.Take > 0)
            {
                list = list.Take(options.Take);
            }
            result.Data = list.ToList();
            return result;
        }

        private static bool Matches(object item, JsonElement filter)
        {
            if (filter[0].ValueKind == JsonValueKind.Array)
            {
                var conditions = filter.EnumerateArray().Where(c => c.ValueKind == JsonValueKind.Array);
                return filter.GetArrayLength() > 1 && filter[1].ValueKind == JsonValueKind.String && filter[1].GetString() == "or"
                    ? conditions.Any(c => Matches(item, c))
                    : conditions.All(c => Matches(item, c));
            }

            // A negation written as ["!", condition] fails here on the unknown selector "!" in
            // this stub, while the DevExtreme library inverts the condition.
            var property = Property(item.GetType(), filter[0].GetString()!);
            var value = property.GetValue(item);
            var operation = filter[1].GetString();
            var json = filter[2];
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            var operand = json.ValueKind == JsonValueKind.Null ? null : Convert.ChangeType(
                json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText(), type, CultureInfo.InvariantCulture);
            if (operation == "contains")
            {
                return value?.ToString()?.Contains(operand?.ToString() ?? "", StringComparison.OrdinalIgnoreCase) == true;
            }

            var compared = Compare(value, operand);
            // The operations startswith, endswith and notcontains throw here in this stub, unlike
            // DevExtreme, which supports them.
            return operation switch
            {
                "=" => compared == 0,
                "<>" => compared != 0,
                "<" => compared < 0,
                ">" => compared > 0,
                "<=" => compared <= 0,
                ">=" => compared >= 0,
                _ => throw new ArgumentException($"Unknown filter operation {operation}")
            };
        }

        private static int Compare(object? x, object? y)
        {
            return x is string a && y is string b
                ? string.Compare(a, b, StringComparison.OrdinalIgnoreCase)
                : Comparer<object?>.Default.Compare(x, y);
        }

        private static PropertyInfo Property(Type type, string selector)
        {
            return type.GetProperty(selector, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                   ?? throw new ArgumentException($"Unknown selector {selector}");
        }
    }
}

namespace DevExtreme.AspNet.Data.Helpers
{
    public static class DataSourceLoadOptionsParser
    {
        /// <summary>
        /// Reads the grid's keys skip, take, requireTotalCount, sort and filter; absent keys leave the defaults.
        /// </summary>
        public static void Parse(DataSourceLoadOptionsBase options, Func<string, string?> valueSource)
        {
            if (int.TryParse(valueSource("skip"), out var skip))
            {
                options.Skip = skip;
            }
            if (int.TryParse(valueSource("take"), out var take))
            {
                options.Take = take;
            }
            if (bool.TryParse(valueSource("requireTotalCount"), out var requireTotalCount))
            {
                options.RequireTotalCount = requireTotalCount;
            }

            var sort = valueSource("sort");
            if (!string.IsNullOrEmpty(sort))
            {
                options.Sort = JsonSerializer.Deserialize<SortingInfo[]>(sort, new JsonSerializerOptions(JsonSerializerDefaults.Web));
            }
            var filter = valueSource("filter");
            if (!string.IsNullOrEmpty(filter))
            {
                options.Filter = JsonSerializer.Deserialize<JsonElement>(filter);
            }
        }
    }
}
