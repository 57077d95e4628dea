// Stand-in for the Unity engine's web requests: real HTTP through HttpClient. When the setting
// WEB_BASE_URL is set, it replaces the scheme and host of every request, so the game's web hosts
// reach the web backend stand-in on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<(string name, string value)> fields = new List<(string, string)>();
        internal readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) => fields.Add((fieldName, value));
        public void AddField(string fieldName, int i) => fields.Add((fieldName, i.ToString()));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => files.Add((fieldName, contents, fileName, mimeType));

        // Multipart when it holds a file, else URL-encoded.
        internal HttpContent ToContent()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.name, f.value)));
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (var field in fields) content.Add(new StringContent(field.value), field.name);
            foreach (var file in files)
            {
                ByteArrayContent part = new ByteArrayContent(file.data);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(file.mimeType);
                content.Add(part, file.name, file.fileName);
            }
            return content;
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        /// <summary>Decodes a 16-bit PCM WAV body into a clip.</summary>
        public static AudioClip GetContent(UnityWebRequest www)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(www.downloadHandler.data));
            reader.ReadBytes(12);
            int channels = 1, frequency = 44100;
            while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
            {
                string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int size = reader.ReadInt32();
                if (chunk == "fmt ")
                {
                    byte[] format = reader.ReadBytes(size);
                    channels = BitConverter.ToInt16(format, 2);
                    frequency = BitConverter.ToInt32(format, 4);
                }
                else if (chunk == "data")
                {
                    float[] samples = new float[size / 2];
                    for (int i = 0; i < samples.Length; i++) samples[i] = reader.ReadInt16() / 32768f;
                    AudioClip clip = AudioClip.Create(www.url, samples.Length / channels, channels, frequency, false);
                    clip.SetData(samples, 0);
                    return clip;
                }
                else reader.ReadBytes(size);
            }
            return null;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        public override bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// Requests here give up after 30 seconds, but a UnityWebRequest's timeout defaults to 0,
        /// which means it never times out.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>The setting WEB_BASE_URL: scheme and host put in place of every request's.</summary>
        public static string webBaseUrl = Environment.GetEnvironmentVariable("WEB_BASE_URL");

        readonly HttpMethod method;
        readonly WWWForm form;

        public string url { get; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; internal set; } = new DownloadHandler();

        UnityWebRequest(string url, HttpMethod method, WWWForm form)
        {
            this.url = url;
            this.method = method;
            this.form = form;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, HttpMethod.Get, null);
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, HttpMethod.Post, formData);
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Send() };

        async Task Send()
        {
            try
            {
                string target = url;
                if (!string.IsNullOrEmpty(webBaseUrl)) target = webBaseUrl.TrimEnd('/') + new Uri(url).PathAndQuery;
                HttpRequestMessage request = new HttpRequestMessage(method, target) { Content = form?.ToContent() };
                using HttpResponseMessage response = await client.SendAsync(request);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!response.IsSuccessStatusCode) error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub, while in Unity it frees the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// audioType is ignored here and the body is always decoded as 16-bit PCM WAV, unlike
        /// Unity, which decodes the format that the AudioType names.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            UnityWebRequest request = UnityWebRequest.Get(uri);
            request.downloadHandler = new DownloadHandlerAudioClip();
            return request;
        }
    }
}
