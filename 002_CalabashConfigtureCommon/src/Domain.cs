/*
 * Holds the base addresses of the remote services the program calls, as compile-time constants
 * plus two values set when the type initializes.
 */
namespace Calabash.Configture.Common
{
    /// <summary>
    /// 服务地址
    /// </summary>
    public class Domain
    {
        public const string SERVICE_BASE = "http://service.app.example:7001/";
        public const string SIGNIN_SERVICE_BASE_URL = "http://update12.vendor.example";
        public const string LOGIN_DOMAIN = "http://effect.app.example:18841";
        public const string DANMUPRO2_DOMAIN = "http://update15.vendor.example";
        public const string LOGIN2_DOMAIN = "http://oauth.login.example";
        public const string DATAUPLOAD_DOMAIN = "http://203.0.113.10:10081";

        /// <summary>
        /// Appends port 20341 to the sign-in base address; a string.Format result is not a
        /// compile-time constant, so this field cannot be const.
        /// </summary>
        public static readonly string UC_SERVER_DOMAIN = string.Format("{0}:20341", SIGNIN_SERVICE_BASE_URL);
        public static readonly string EMOJI_URL_BASE = "http://203.0.113.20:19843/api/query/";
    }
}
