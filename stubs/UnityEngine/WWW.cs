// Stands in for the Unity engine: WWW makes a real HTTP request; coroutines wait on it until it is done.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<Tuple<byte[], string>> request;

        public WWW(string url) : this(url, null)
        {
        }

        // POST when a body is given, else GET.
        public WWW(string url, byte[] postData)
        {
            request = Send(url, postData);
            // With a fixed step game time runs ahead of real time: a request gets up to two real seconds first,
            // so the game's own time-outs keep their meaning.
            if (Engine.FixedStep > 0)
            {
                ((Task)request).Wait(TimeSpan.FromSeconds(2));
            }
        }

        static async Task<Tuple<byte[], string>> Send(string url, byte[] postData)
        {
            try
            {
                HttpResponseMessage response;
                if (postData == null)
                {
                    response = await client.GetAsync(url).ConfigureAwait(false);
                }
                else
                {
                    var content = new ByteArrayContent(postData);
                    string body = Encoding.UTF8.GetString(postData).TrimStart();
                    bool json = body.StartsWith("{") || body.StartsWith("[");
                    content.Headers.ContentType = new MediaTypeHeaderValue(json ? "application/json" : "application/x-www-form-urlencoded");
                    response = await client.PostAsync(url, content).ConfigureAwait(false);
                }
                using (response)
                {
                    byte[] bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                    return Tuple.Create(bytes, error);
                }
            }
            catch (Exception e)
            {
                return Tuple.Create(new byte[0], e.Message);
            }
        }

        public override bool keepWaiting { get { return !request.IsCompleted; } }

        // The members below wait for the request if it is not done yet.
        public string error { get { return request.Result.Item2; } }

        public string text { get { return new UTF8Encoding(false).GetString(request.Result.Item1).TrimStart('\uFEFF'); } }

        // A blank texture; a PNG answer gives it the image's size.
        public Texture2D texture
        {
            get
            {
                byte[] b = request.Result.Item1;
                bool png = b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                return png ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20)) : new Texture2D(8, 8);
            }
        }

        static int BigEndian(byte[] b, int at)
        {
            return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
        }
    }
}
