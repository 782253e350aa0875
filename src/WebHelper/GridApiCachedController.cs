/*
 * Serves grid data from an in-memory cache. Subclasses supply a cache key and a database query,
 * and GetRecords either reuses the cached list or reloads it. GetData then hands the list to
 * DevExtreme's loader, which applies the load options. A cached list lives under
 * GridMemoryCacheName for five minutes, and ClearGridCache drops it so the next call reloads.
 */
namespace zenvavo.WebHelper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DevExtreme.AspNet.Data;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Caching.Memory;
    using Microsoft.Extensions.Configuration;

    public abstract class GridApiCachedController<T>: GridApiCachedControllerWithoutAction<T>
    {

        /// <summary>
        /// Метод вернет данные для грида.
        /// </summary>
        public object GetData(DataSourceLoadOptions loadOptions, bool cache, bool requireTotalCount = false)
        {
            return DataSourceLoader.Load(GetRecords(cache, requireTotalCount), loadOptions);
        }

        

        public GridApiCachedController(IHttpContextAccessor httpContextAccessor, IMemoryCache memoryCache, IConfiguration configuration) : 
        base(httpContextAccessor,memoryCache, configuration)
        {
        }
    }


    public abstract class GridApiCachedControllerWithoutAction<T> : GridApiAbstractController
    {
       
        public abstract string GridMemoryCacheName { get; }

        protected abstract IEnumerable<T> GetDataDb();
        [NonAction]
        public List<T> GetRecords(bool cache, bool requireTotalCount = false)
        {
            // The cache flag is forced on when no total count is requested, so cache=false only
            // takes effect together with requireTotalCount=true. For example, GetRecords(false)
            // still reads the cache.
            if (!requireTotalCount)
            {
                //even if not cached return some
                cache = true;
            }
            
            // Reloads when caching is off, when nothing is cached under the key, or when
            // CheckIfUpdateNeeded returns true. The short-circuit means the hook runs only after a
            // cache hit.
            if (!cache || !_memoryCache.TryGetValue(GridMemoryCacheName, out List<T>? localRecords) ||
                CheckIfUpdateNeeded())
            {
                LastUpdated = DateTime.Now;
                localRecords = GetDataDb().ToList();
                _memoryCache.Set(GridMemoryCacheName, localRecords,
                    new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromMinutes(5)));
            }

            return localRecords;
        }

        /// <summary>
        /// Holds the local time of the latest reload and stays at MinValue until the first one.
        /// </summary>
        protected DateTime LastUpdated = DateTime.MinValue;

        [NonAction]
        // ReSharper disable once MemberCanBeProtected.Global
        // ReSharper disable once VirtualMemberNeverOverridden.Global
        public virtual bool CheckIfUpdateNeeded()
        {
            return false;
        }

        protected void ClearGridCache()
        {
            _memoryCache.Remove(GridMemoryCacheName);
        }

        public GridApiCachedControllerWithoutAction(IHttpContextAccessor httpContextAccessor, IMemoryCache memoryCache, IConfiguration configuration) : 
            base(httpContextAccessor,memoryCache, configuration)
        {
        }
    }
}
