/*
 * Fetches a URL with a given Authorization header, posting form data when supplied, and returns
 * the body as text plus the response content type; HTTP error statuses come back as a short status
 * string instead of an exception.
 */
using System.IO;
using System.Net;
using System.Text;

namespace MvcEnterprise.Library
{
    public class Tools
    {
        /// <summary>
        /// 请求网址并返回内容；HTTP 错误返回 {responseCode:状态码}，此时 contentType 为空
        /// </summary>
        /// <param name="url">网址</param>
        /// <param name="postData">不为空时以 POST 发送</param>
        /// <param name="authorization">Authorization 请求头</param>
        /// <param name="contentType">返回的内容类型</param>
        /// <returns></returns>
        public static string GetPage(string url, string postData, string authorization, out string contentType)
        {
            // Assigned before anything can throw because an out parameter must be set on every
            // return, and the error path leaves it empty.
            contentType = string.Empty;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Headers[HttpRequestHeader.Authorization] = authorization;
            // Null or empty postData keeps the default GET and sends no body.
            if (!string.IsNullOrEmpty(postData))
            {
                byte[] data = Encoding.UTF8.GetBytes(postData);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // The body is written outside the try, so a WebException raised while connecting
                // here reaches the caller unchanged.
                using (Stream stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
            }
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    contentType = response.ContentType;
                    return reader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                // No response object means a transport failure such as a timeout or name lookup
                // error, which is rethrown rather than encoded.
                if (response == null)
                    throw;
                // Doubled braces are literal braces in string.Format, so a 404 yields
                // {responseCode:404}.
                return string.Format("{{responseCode:{0}}}", (int)response.StatusCode);
            }
        }
    }
}
