/*
 * Login page texts in Russian and English, read through the base indexer by key and chosen by the
 * language passed to the constructor.
 */
namespace zenvavo.WebLogin.Helper
{
    public class TranslationLogin : TranslationAbstract
    {
        public TranslationLogin(Language language) : base(language)
        {
            // Each key is set once per language. Indexer assignment overwrites rather than throws,
            // so a repeated key would keep its last value.
            _values[(Language.Russian, "login_header")] = "Авторизация";
            _values[(Language.English, "login_header")] = "Log into your profile";

            _values[(Language.Russian, "login")] = "Логин";
            _values[(Language.English, "login")] = "Login";

            // For example, new TranslationLogin(Language.English)["password"] returns "Password",
            // while the same key with Language.Russian returns the Russian text.
            _values[(Language.Russian, "password")] = "Пароль";
            _values[(Language.English, "password")] = "Password";

            _values[(Language.Russian, "rememberme")] = "Запомнить";
            _values[(Language.English, "rememberme")] = "Remember me";

            _values[(Language.Russian, "login_button")] = "Войти";
            // The English "login" and "login_button" entries share the text "Login" but stay
            // separate keys, so they can diverge independently.
            _values[(Language.English, "login_button")] = "Login";

            _values[(Language.Russian, "authorizationerror")] = "ошибка сервиса авторизации";
            _values[(Language.English, "authorizationerror")] = "authorization service error";

            _values[(Language.Russian, "login_title")] = "Авторизация";
            _values[(Language.English, "login_title")] = "Authorization";

            // Each message below exists in both languages, so switching language never falls back
            // to the empty string for these keys.
            _values[(Language.Russian, "loginpassincorrect")] = "логин или пароль неверны";
            _values[(Language.English, "loginpassincorrect")] = "login or password incorrect";

            _values[(Language.Russian, "loginempty")] = "логин не задан";
            _values[(Language.English, "loginempty")] = "login not set";

            _values[(Language.Russian, "passwordempty")] = "пароль не задан";
            _values[(Language.English, "passwordempty")] = "password not set";
            
            
        }
    }
}
