// Stand-in for UnityEngine.Networking's UnityWebRequest, DownloadHandler and multipart form
// sections: real HTTP through one HttpClient on a background task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName => null;
        public string contentType => "text/plain; charset=\"utf-8\"";
        public MultipartFormDataSection(string name, string data)
        {
            sectionName = name;
            sectionData = Encoding.UTF8.GetBytes(data ?? "");
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal volatile bool finished;
        public override bool isDone => finished;
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url, method;
        readonly HttpContent content;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public string error { get; private set; }

        UnityWebRequest(string url, string method, HttpContent content)
        {
            this.url = url;
            this.method = method;
            this.content = content;
        }

        public void Dispose() => content?.Dispose();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null);

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections, byte[] boundary) =>
            new UnityWebRequest(uri, "POST", Multipart(boundary, multipartFormSections));

        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(uri, "POST", formData.ToContent());

        public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);

        public static byte[] GenerateBoundary()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var b = new byte[40];
            for (int i = 0; i < b.Length; i++) b[i] = (byte)chars[System.Random.Shared.Next(chars.Length)];
            return b;
        }

        internal static HttpContent Multipart(byte[] boundary, IEnumerable<IMultipartFormSection> sections)
        {
            string b = Encoding.ASCII.GetString(boundary);
            var body = new MemoryStream();
            void Write(string s) { var bytes = Encoding.UTF8.GetBytes(s); body.Write(bytes, 0, bytes.Length); }
            foreach (var s in sections)
            {
                Write("--" + b + "\r\nContent-Disposition: form-data; name=\"" + s.sectionName + "\"");
                if (s.fileName != null) Write("; filename=\"" + s.fileName + "\"");
                Write("\r\nContent-Type: " + s.contentType + "\r\n\r\n");
                body.Write(s.sectionData, 0, s.sectionData.Length);
                Write("\r\n");
            }
            Write("--" + b + "--\r\n");
            var content = new ByteArrayContent(body.ToArray());
            content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + b);
            return content;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            // The request runs on a thread-pool task, so responseCode, error and
            // downloadHandler.text are written off the main thread and are settled only once
            // isDone is true. The operation is marked finished directly, not through
            // AsyncOperation.Complete, so its completed event never fires here, unlike Unity,
            // which raises it when the request ends.
            Task.Run(async () =>
            {
                try
                {
                    var message = new HttpRequestMessage(new HttpMethod(method), url) { Content = content };
                    using var response = await client.SendAsync(message);
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    responseCode = (long)response.StatusCode;
                    if (isHttpError) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
                catch (Exception ex)
                {
                    isNetworkError = true;
                    error = ex.Message;
                }
                op.finished = true;
            });
            return op;
        }
    }
}
