namespace zenvavo.WebLogin
{
    /// <summary>
    /// The outside authorization service that LoginPageModel asks; the program that uses WebLogin
    /// registers its implementation.
    /// </summary>
    public interface ILoginAuthorization
    {
        Task<bool> Authorize(string login, string password);
    }
}
