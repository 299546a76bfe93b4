/*
 * Sends URL-encoded form data by HTTP POST and returns the response body, read as UTF-8.
 */
using System.IO;
using System.Net;
using System.Text;

namespace CalabashTools
{
    public class Common
    {
        /// <summary>
        /// The body of a form POST of formData to url.
        /// </summary>
        public static string HttpPost(string url, string formData)
        {
            byte[] body = Encoding.UTF8.GetBytes(formData);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // The length is the UTF-8 byte count, not the character count, so text such as Chinese
            // takes more than one byte per character.
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
