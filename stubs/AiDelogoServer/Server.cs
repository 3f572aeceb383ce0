// Stand-in for the cloud service that removes watermarks from pictures (the one AiDelogo talks to) and for the
// object storage it uploads to: an HTTP server on 127.0.0.1 that keeps uploads in memory and answers a task at
// once with the source picture, its pixels under the mask's white filled by the stand-in LibDelogo.
// Run: mono AiDelogoServer.exe PORT, then set AiDelogoUrl=http://127.0.0.1:PORT/app/aimage in config.ini.
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace AiDelogoServer
{
    public class Server
    {
        [DllImport("LibDelogo.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int WXDelogosRGBAMask(IntPtr dst, IntPtr src, byte[] mask, int maskStride, int width, int height);

        readonly HttpListener listener = new HttpListener();
        readonly ConcurrentDictionary<string, byte[]> files = new ConcurrentDictionary<string, byte[]>();
        int lastId;

        public string Address { get; }

        public Server(int port)
        {
            Address = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Address);
        }

        public static void Main(string[] args)
        {
            var server = new Server(int.Parse(args[0]));
            server.Start();
            Console.WriteLine("Listening on {0}app/aimage; Enter stops.", server.Address);
            Console.ReadLine();
            server.Stop();
        }

        public void Start()
        {
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var context = listener.GetContext();
                        Task.Run(() => Handle(context));
                    }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                }
            });
        }

        public void Stop() => listener.Close();

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            try
            {
                // Any request whose path ends in /authentications, of any method, gets the same
                // fixed credentials, with the endpoint and callback URL pointing back at this
                // server.
                if (path.EndsWith("/authentications"))
                    Reply(context, "application/json", Envelope(new
                    {
                        access_id = "local", access_secret = "local", security_token = "local", expires_in = 3600,
                        cdn_domain = "", bucket = "bucket", endpoint = Address + "oss", region_id = "local",
                        path = new { resources = "resources/", images = "images/", videos = "videos/", audios = "audios/" },
                        callback = new { callbackUrl = Address + "callback", callbackBody = "", callbackBodyType = "application/json" }
                    }));
                else if (request.HttpMethod == "PUT" && path.StartsWith("/oss/"))
                {
                    var upload = new MemoryStream();
                    request.InputStream.CopyTo(upload);
                    // Only the body is kept; the bucket, object name, token and callback headers
                    // are not read, and the new id comes back directly in the reply.
                    Reply(context, "application/json", Envelope(new { resource = new { resource_id = Keep(upload.ToArray()) } }));
                }
                else if (request.HttpMethod == "POST" && path.EndsWith("/tasks/watermark"))
                {
                    var form = ReadForm(request);
                    // The work is done before replying, so the task id is the result's own storage
                    // id; a missing file_id or mask_id ends in a 500.
                    Reply(context, "application/json", Envelope(new { task_id = Keep(RemoveMarked(files[form["file_id"]], files[form["mask_id"]])) }));
                }
                else if (path.Contains("/tasks/"))
                {
                    var id = path.Substring(path.LastIndexOf('/') + 1);
                    // Any stored id, uploads included, reads as finished at once; an unknown id
                    // gets status -1.
                    Reply(context, "application/json", Envelope(files.ContainsKey(id)
                        ? new { status = 2, progress = 100, target_url = Address + "results/" + id }
                        : new { status = -1, progress = 0, target_url = "" }));
                }
                else if (path.StartsWith("/results/"))
                    Reply(context, "image/png", files[path.Substring("/results/".Length)]);
                else
                    Fail(context, 404);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0} {1}: {2}", request.HttpMethod, path, ex.Message);
                Fail(context, 500);
            }
        }

        string Keep(byte[] data)
        {
            var id = "R" + Interlocked.Increment(ref lastId);
            files[id] = data;
            return id;
        }

        static byte[] Envelope(object data) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { status = 1, data }));

        static void Reply(HttpListenerContext context, string contentType, byte[] body)
        {
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        static void Fail(HttpListenerContext context, int status)
        {
            context.Response.StatusCode = status;
            context.Response.Close();
        }

        /// <summary>The text parts of a multipart/form-data body, by name (quoted or not).</summary>
        static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            var boundary = "--" + Regex.Match(request.ContentType, "boundary=\"?([^\";]+)").Groups[1].Value;
            var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            var form = new Dictionary<string, string>();
            foreach (var part in body.Split(new[] { boundary }, StringSplitOptions.None))
            {
                var m = Regex.Match(part, "name=\"?([^\";\r\n]+)\"?.*?\r\n\r\n(.*)\r\n$", RegexOptions.Singleline);
                if (m.Success)
                    form[m.Groups[1].Value] = m.Groups[2].Value;
            }
            return form;
        }

        /// <summary>The source picture as PNG with the pixels where the mask is white filled from around them.</summary>
        static byte[] RemoveMarked(byte[] source, byte[] mask)
        {
            using (var original = new Bitmap(new MemoryStream(source)))
            using (var image = new Bitmap(original))
            using (var maskOriginal = new Bitmap(new MemoryStream(mask)))
            using (var maskImage = new Bitmap(maskOriginal, image.Size))
            {
                var rect = new Rectangle(Point.Empty, image.Size);
                var maskData = maskImage.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                var maskPixels = new int[image.Width * image.Height];
                Marshal.Copy(maskData.Scan0, maskPixels, 0, maskPixels.Length);
                maskImage.UnlockBits(maskData);
                var data = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                // (byte)p keeps the lowest byte of each ARGB pixel, its blue channel, and
                // image.Width is passed as the mask stride since the mask has one byte per pixel.
                WXDelogosRGBAMask(data.Scan0, data.Scan0, Array.ConvertAll(maskPixels, p => (byte)p), image.Width, image.Width, image.Height);
                image.UnlockBits(data);
                var result = new MemoryStream();
                image.Save(result, ImageFormat.Png);
                return result.ToArray();
            }
        }
    }
}
