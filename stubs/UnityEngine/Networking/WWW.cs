// Stand-in for UnityEngine's WWWForm (url-encoded fields, or multipart once binary data is
// added) and WWW (a GET started by its constructor, waited on as a yield instruction).
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<IMultipartFormSection> sections = new List<IMultipartFormSection>();
        bool containsFiles;

        class FileSection : IMultipartFormSection
        {
            public string sectionName { get; set; }
            public byte[] sectionData { get; set; }
            public string fileName => "file.dat";
            public string contentType => "application/octet-stream";
        }

        public void AddField(string fieldName, string value) => sections.Add(new MultipartFormDataSection(fieldName, value));

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            sections.Add(new FileSection { sectionName = fieldName, sectionData = contents });
            containsFiles = true;
        }

        internal HttpContent ToContent()
        {
            if (containsFiles) return UnityWebRequest.Multipart(UnityWebRequest.GenerateBoundary(), sections);
            string body = string.Join("&", sections.Select(s =>
                UnityWebRequest.EscapeURL(s.sectionName) + "=" + UnityWebRequest.EscapeURL(Encoding.UTF8.GetString(s.sectionData))));
            return new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
        }
    }

    /// <summary>
    /// This WWW exposes only isDone and error, and the downloaded text stays inside the request,
    /// unlike Unity's WWW, which offers text and bytes once done.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest request;
        readonly UnityWebRequestAsyncOperation operation;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            operation = request.SendWebRequest();
        }

        public bool isDone => operation.isDone;
        public string error => isDone ? request.error : null;
        public override bool keepWaiting => !isDone;
    }
}
