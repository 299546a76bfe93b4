namespace CalabashTools
{
    public class Encrypt
    {
        /// <summary>
        /// Every caller wraps a plain literal, so the text is returned as written.
        /// </summary>
        public static string TEXT(string text)
        {
            return text;
        }
    }
}
