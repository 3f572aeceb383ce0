// Stand-in for the maker's object-storage upload helper (Zenvitor.CommUtilities.EasyHttp.AliyunOssHelper): a plain HTTP PUT of the file to {Endpoint}/{BucketName}/{ObjectName}, with the session token and the upload callback as headers; the reply's body is the response.
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Zenvitor.CommUtilities.EasyHttp
{
    public class AliyunOssHelper
    {
        public class Config
        {
            public string BucketName { get; set; }
            public string CallbackUrl { get; set; }
            public string CallbackBody { get; set; }
            public string AccessKeyId { get; set; }
            public string AccessKeySecret { get; set; }
            public string Endpoint { get; set; }
            public string SecurityToken { get; set; }
            public string ObjectName { get; set; }
            public int ExpiresIn { get; set; }
        }

        public class UploadProgressChangedEventArgs : EventArgs
        {
            public int ProgressPercentage { get; set; }
        }

        public class UploadCompletedEventArgs : EventArgs
        {
            public string Response { get; set; }
            public Exception Error { get; set; }
        }

        readonly Config config;

        public AliyunOssHelper(Config config)
        {
            this.config = config;
        }

        /// <summary>Uploads on a worker thread; completed always gets the response or, when there is none, the error.</summary>
        public void StartUpload(string file, Action<AliyunOssHelper, UploadProgressChangedEventArgs> progressChanged, Action<AliyunOssHelper, UploadCompletedEventArgs> completed)
        {
            Task.Run(() =>
            {
                var args = new UploadCompletedEventArgs();
                try
                {
                    args.Response = Upload(file, progressChanged);
                    if (string.IsNullOrEmpty(args.Response))
                        args.Error = new WebException("Empty response from " + config.Endpoint);
                }
                catch (Exception ex)
                {
                    args.Error = ex;
                }
                completed?.Invoke(this, args);
            });
        }

        string Upload(string file, Action<AliyunOssHelper, UploadProgressChangedEventArgs> progressChanged)
        {
            // Only the bucket, endpoint, object name, token and the two callback fields are read;
            // the access key pair and ExpiresIn are not used, and the request is not signed.
            var request = (HttpWebRequest)WebRequest.Create(config.Endpoint.TrimEnd('/') + "/" + config.BucketName + "/" + config.ObjectName);
            request.Method = "PUT";
            request.KeepAlive = false;
            request.Headers.Add("x-oss-security-token", config.SecurityToken ?? "");
            var callback = JsonConvert.SerializeObject(new { callbackUrl = config.CallbackUrl, callbackBody = config.CallbackBody });
            request.Headers.Add("x-oss-callback", Convert.ToBase64String(Encoding.UTF8.GetBytes(callback)));
            using (var input = File.OpenRead(file))
            {
                request.ContentLength = input.Length;
                using (var output = request.GetRequestStream())
                {
                    var buffer = new byte[64 * 1024];
                    long sent = 0;
                    int n;
                    while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, n);
                        sent += n;
                        // An empty file sends no chunk, so no progress is reported and this
                        // division by its length never runs.
                        progressChanged?.Invoke(this, new UploadProgressChangedEventArgs { ProgressPercentage = (int)(sent * 100 / input.Length) });
                    }
                }
            }
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
