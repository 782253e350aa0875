/*
 * Exception carrying an HTTP status, 500 by default, and an optional payload.
 */
namespace zenvavo.WebHelper.Middleware
{
    public class HttpResponseException : Exception
    {
        public int Status { get; set; } = 500;

        public object? Value { get; set; }
    }
}
