/*
 * Makes DevExtreme grid load options bindable in MVC actions. The attribute routes any
 * DataSourceLoadOptions parameter to the binder, which fills a fresh instance from request values
 * by key and always reports success.
 */
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using DevExtreme.AspNet.Data.Helpers;

namespace zenvavo.WebHelper
{
    [ModelBinder(BinderType = typeof(DataSourceLoadOptionsBinder))]
    public class DataSourceLoadOptions : DataSourceLoadOptionsBase
    {
    }

    public class DataSourceLoadOptionsBinder : IModelBinder
    {
        public Task BindModelAsync(ModelBindingContext bindingContext)
        {
            DataSourceLoadOptions result = new DataSourceLoadOptions();

            DataSourceLoadOptionsParser.Parse(result, key => {
                // A key absent from the request gives no values, so FirstOrDefault passes null to
                // the parser instead of failing.
                return bindingContext.ValueProvider.GetValue(key).FirstOrDefault();
            });

            bindingContext.Result = ModelBindingResult.Success(result);
            return Task.CompletedTask;
        }
    }
}
