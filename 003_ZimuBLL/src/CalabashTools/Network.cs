using System.IO;
using System.Net;
using System.Text;

namespace CalabashTools
{
    public class Network
    {
        /// <summary>
        /// The body of a GET to url, waiting at most timeout ms.
        /// </summary>
        public static string HttpGetConnectToServer(string url, int timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.Timeout = timeout;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
