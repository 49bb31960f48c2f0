// Stand-in for Unity: web requests, sent for real over HTTP.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient cliente = new HttpClient();
        private readonly string url;
        private readonly WWWForm formulario;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        private UnityWebRequest(string url, WWWForm formulario)
        {
            this.url = url;
            this.formulario = formulario;
        }

        /// <summary>A POST of the form, application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData);

        /// <summary>Sends in the background; the operation is done once the reply is read. A failed connection leaves the text empty.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    using HttpResponseMessage r = await cliente.PostAsync(url, new FormUrlEncodedContent(formulario.campos));
                    downloadHandler.text = await r.Content.ReadAsStringAsync();
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                {
                    Debug.Log("Sin conexión con " + url + ": " + e.Message);
                }
                op.isDone = true;
            });
            return op;
        }

        public void Dispose() { }
    }
}
