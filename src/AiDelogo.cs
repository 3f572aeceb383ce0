/*
 * Removes a masked region from an image through a remote service. StartDelogo or StartDelogoAsync
 * first checks that the source and mask files exist. DelogoProc then fetches an access token,
 * uploads both files, creates a server task, polls it every one to three seconds and downloads the
 * result as an Image. The nested WebServer class holds the HTTP calls and a cache, shared by the
 * whole process, that maps a file's MD5 to an uploaded resource id for 24 hours so identical
 * content is not uploaded twice. Progress climbs through fixed checkpoints, Canceled is checked
 * between steps, and a failed step or a cancellation returns null.
 */
using Zenvitor.CommUtilities;
using Zenvitor.CommUtilities.EasyHttp;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Zenvitor.WatermarkRemover
{
    class AiDelogo
    {
        /// <summary>
        /// Shared by all instances; the constructor increments it atomically so each instance gets
        /// a distinct Id, the first being 1.
        /// </summary>
        static int idNumber;

        private string maskFile;
        public string SourceFile { get; private set; }
        /// <summary>
        /// Set to the server's result URL only after polling ends with status 2 and a non-empty
        /// URL.
        /// </summary>
        public string ResultUrl;
        public int Id { get; private set; }
        int progress;

        /// <summary>
        /// Both events start with an empty handler so they can be raised without a null check. They
        /// fire on whatever thread runs DelogoProc, which is a pool thread when StartDelogoAsync is
        /// used.
        /// </summary>
        public event Action<AiDelogo, int> DelogoProgressChanged = (c, e) => { };
        public event Action<AiDelogo, Image> DelogoCompleted = (c, e) => { };

        public bool Canceled { get; private set; }

        public int Progress
        {
            get { return progress; }
            // Raises DelogoProgressChanged only when the value really changes, so assigning the
            // same checkpoint twice fires once.
            set
            {
                if (progress != value)
                {
                    progress = value;
                    DelogoProgressChanged(this, progress);
                }
            }
        }

        private readonly static ILog log = LogManager.GetLogger(typeof(AiDelogo));

        public AiDelogo(string sourceImageFile, string maskImageFile)
        {
            SourceFile = sourceImageFile;
            this.maskFile = maskImageFile;
            Id = Interlocked.Add(ref idNumber, 1);
        }

        /// <summary>
        /// Runs the whole job on the calling thread and can block for about ten minutes of polling.
        /// Returns null without raising DelogoCompleted when a file is missing.
        /// </summary>
        public Image StartDelogo()
        {
            if (CheckFileExistsFirst())
                return DelogoProc();
            return null;
        }

        /// <summary>
        /// Only sets a flag. DelogoProc sees it at its next checkpoint or poll tick, so an upload
        /// or request already in flight runs to its end.
        /// </summary>
        public void StopDelogo()
        {
            Canceled = true;
        }

        public void StartDelogoAsync()
        {
            if (CheckFileExistsFirst())
            {
                // The continuation raises DelogoCompleted with the image, or with null when
                // DelogoProc gave up. If either file is missing, no task starts and no event is
                // raised.
                Task.Factory.StartNew(this.DelogoProc)
                .ContinueWith(task =>
                {
                    DelogoCompleted(this, task.Result);
                });

            }
        }

        /// <summary>
        /// Logs which file is missing and returns false, which stops both start methods before any
        /// network call.
        /// </summary>
        private bool CheckFileExistsFirst()
        {
            if (!File.Exists(SourceFile))
            {
                log.WarnFormat("Source file not exists: {0}", SourceFile ?? "");
                return false;
            }

            if (!File.Exists(maskFile))
            {
                log.WarnFormat("Mask file not exists: {0}", maskFile ?? "");
                return false;
            }

            return true;
        }

        private Image DelogoProc()
        {
            log.InfoFormat("Source: {0}, mask {1}", SourceFile, maskFile);
            // Checkpoints are 1 before the token, 10 to 20 during the source upload, 20 to 30
            // during the mask upload, 40 once the task exists, 80 after polling, 85 before the
            // download and 100 on success.
            Progress = 1;
            var tokenInfo = WebServer.GetTokenFromServer();
            if (tokenInfo == null)
            {
                log.ErrorFormat("Failed to get token.");
                return null;
            }

            Progress = 10;
            if (Canceled)
                return null;

            var sourceFile = SourceFile;
            var resourceId = WebServer.UploadFile(tokenInfo, sourceFile, (p) =>
            {
                // UploadFile reports percentages in steps of at least 10, so p/10 adds at most 10
                // to the base; for example, p = 70 gives Progress 17.
                Progress = 10 + p / 10;
            });
            if (string.IsNullOrEmpty(resourceId))
            {
                log.Error("Failed to upload source file.");
                return null;
            }
            Progress = 20;
            if (Canceled)
                return null;
            string maskResourceId = WebServer.UploadFile(tokenInfo, maskFile, (p) =>
            {
                Progress = 20 + p / 10;
            });
            if (string.IsNullOrEmpty(maskResourceId))
            {
                log.Error("Failed to upload mask file.");
                return null;
            }
            Progress = 30;
            if (Canceled)
                return null;
            // Both resource ids are known to be non-empty here, because an empty one returned
            // earlier.
            var taskId = WebServer.CreateTaskOnServer(resourceId, maskResourceId);
            log.InfoFormat("Task id got: {0}", taskId ?? "");
            if (string.IsNullOrEmpty(taskId))
            {
                log.Error("Failed to create task.");
                return null;
            }
            Progress = 40;
            if (Canceled)
                return null;

            // status keeps the last status the server reported. Polling goes on while it is 0 or 1
            // and stops at any other value; only 2 together with a URL counts as success below.
            int status = 0;
            string imageUrl = null;

            int checksTime = 0;
            int result = 0;
            int notCompletedcount = 0;

            // At most 600 one-second ticks, about ten minutes. The loop also ends after three
            // replies carrying status 1, progress 100 and a URL; status is then still 1, so the
            // check after the loop returns null.
            while (checksTime++ < 600 && notCompletedcount < 3)
            {
                Thread.Sleep(1000);
                if (Canceled)
                {
                    log.InfoFormat("Canceled while in processing: {0}", sourceFile);
                    return null;
                }
                // While status is 1 the server is queried on every tick, otherwise only on every
                // third tick. A failed query leaves status and imageUrl as they were.
                int onePercent = status == 1 ? 1 : 3;
                if (checksTime % onePercent == 0)
                    if (WebServer.QueryTaskResult(taskId, out result, out int progress, out string url))
                    {
                        status = result;
                        imageUrl = url;

                        if (result == 1 && progress == 100 && !string.IsNullOrEmpty(url))
                            notCompletedcount++;
                    }
                if (status != 0 && status != 1)
                    break;

                // Moves the bar on a slowing schedule so it keeps moving while the server works:
                // every tick up to 9, every second tick up to 18, every fourth tick up to 68, then
                // every 60th tick. Starting from 40 this reaches 67 at tick 69 and at most 76 at
                // tick 600, before the jump to 80.
                if (checksTime < 10 || checksTime < 20 && checksTime % 2 == 0 || checksTime < 70 && checksTime % 4 == 0 || checksTime % 60 == 0)
                    Progress++;
            }

            Progress = 80;
            if (Canceled)
                return null;
            // Reached after a break on a status other than 0 or 1 (such as -1), after the three
            // completed replies, or after the tick limit. Anything but status 2 with a URL ends
            // the job here.
            if (status != 2 || string.IsNullOrEmpty(imageUrl))
            {
                log.ErrorFormat("Failed to get task result: {0}", status);
                return null;
            }
            ResultUrl = imageUrl;
            Progress = 85;
            if (Canceled)
                return null;
            // Downloads into an in-memory Bitmap, which the caller of StartDelogo or the
            // DelogoCompleted handler receives.
            var resultImg = WebServer.HttpDownloadImage(imageUrl);
            if (resultImg == null)
            {
                log.Error("Failed to get image form reponsed url.");
                WebServer.DeleteTaskOnServer(taskId);
                return null;
            }
            Progress = 100;
            WebServer.DeleteTaskOnServer(taskId);
            return resultImg;
        }

        /// <summary>
        /// Holds the HTTP calls behind DelogoProc plus the MD5 upload cache. The server calls send
        /// Account.Token as a bearer token. Failures are logged and reported as null, an empty
        /// string or false.
        /// </summary>
        static class WebServer
        {
            static string authenticationsUrl => AppConfig.AiDelogoUrl + "/authentications";
            static string imageWaterMarkerTasksUrl => AppConfig.AiDelogoUrl + "/tasks";

            /// <summary>
            /// Temporary upload credentials and storage layout from the authentications endpoint.
            /// The property names match the JSON keys, so Json.NET binds them directly.
            /// </summary>
            public class TokenInfo
            {
                public string access_id { get; set; }
                public string access_secret { get; set; }
                public string security_token { get; set; }
                public int expires_in { get; set; }
                public string cdn_domain { get; set; }
                public string bucket { get; set; }
                public string endpoint { get; set; }
                public string region_id { get; set; }
                public PathInfo path { get; set; }
                public CallbackInfo callback { get; set; }
            }

            public class PathInfo
            {
                public string resources { get; set; }
                public string images { get; set; }
                public string videos { get; set; }
                public string audios { get; set; }
            }

            public class CallbackInfo
            {
                public string callbackUrl { get; set; }
                public string callbackBody { get; set; }
                public string callbackBodyType { get; set; }
            }

            public class ResourceData
            {
                public Resource resource { get; set; }
            }

            public class ImageWaterMarkerTask
            {
                public string task_id { get; set; }
            }

            public class Resource
            {
                public string resource_id { get; set; }
            }

            /// <summary>
            /// Common envelope of server replies: Status 1 marks success for the token call, and
            /// Data holds the payload. Callers turn Data back into JSON text with ToString and
            /// deserialize it a second time.
            /// </summary>
            public class Response
            {
                public object Data { get; set; }
                public int Status { get; set; }
            }

            /// <summary>
            /// Cache entry holding the uploaded resource id and the local time it was stored, used
            /// for the 24-hour reuse window.
            /// </summary>
            public class FileResourceID
            {
                public string ID { get; set; }
                public DateTime CreateTime { get; set; }
            }

            static ILog log = LogManager.GetLogger(typeof(WebServer));

            /// <summary>
            /// Keyed by the file's MD5 string, so two paths with identical content share one
            /// upload; shared across all AiDelogo instances and threads.
            /// </summary>
            static ConcurrentDictionary<string, FileResourceID> fileResourceIds = new ConcurrentDictionary<string, FileResourceID>();

            public static TokenInfo GetTokenFromServer()
            {
                try
                {
                    // Local-time rendering of the Unix epoch, so subtracting it from DateTime.Now
                    // gives whole seconds since the epoch, sent as the _t query parameter.
                    var timeStamp = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                    var epoch = (long)(DateTime.Now - timeStamp).TotalSeconds;

                    var httpWebRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}?api_token={1}&_t={2}", authenticationsUrl, Account.Token, epoch));
                    httpWebRequest.Method = "GET";
                    httpWebRequest.Accept = "application/json";
                    httpWebRequest.KeepAlive = false;
                    httpWebRequest.Headers.Add("Authorization", "Bearer " + Account.Token);

                    using (HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse)
                    using (Stream stream = response.GetResponseStream())
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        var result = reader.ReadToEnd();
                        log.Debug("GetTokenFromServer response received.");
                        var jsonResult = JsonConvert.DeserializeObject<Response>(result);
                        if (jsonResult != null && jsonResult.Status == 1)
                        {
                            // Data is re-serialized to JSON text and parsed again as TokenInfo. A
                            // Status other than 1 or an unparsable body leads to the null return.
                            return JsonConvert.DeserializeObject<TokenInfo>(jsonResult.Data.ToString());
                        }
                        else
                        {
                            log.ErrorFormat("Get token failed: {0}", jsonResult?.Status.ToString() ?? "Null status");
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Error in getting token from server: {0}", ex.Message);
                }
                return null;
            }

            public static string UploadFile(TokenInfo token, string file, Action<int> onProgressCallback)
            {
                // Returns null for an empty or missing path, or when the upload fails.
                if (!string.IsNullOrEmpty(file) && File.Exists(file))
                {
                    try
                    {
                        var md5 = FileDirectoryHelper.ComputeFileMD5(file);
                        // A cached id younger than 24 hours is returned without uploading, so no
                        // progress callback fires for it. An older entry is removed and the file
                        // is uploaded again.
                        if (!string.IsNullOrEmpty(md5) && fileResourceIds.TryGetValue(md5, out var item))
                        {
                            if (DateTime.Now - item.CreateTime < new TimeSpan(24, 0, 0))
                                return item.ID;
                            fileResourceIds.TryRemove(md5, out item);
                        }

                        var fileID = InterUploadFile(token, file, onProgressCallback);
                        if (!string.IsNullOrEmpty(fileID))
                        {
                            var newItem = new FileResourceID { ID = fileID, CreateTime = DateTime.Now };
                            // Overwrites any entry another thread stored for the same MD5 in the
                            // meantime, keeping the newest id.
                            if (!fileResourceIds.ContainsKey(md5))
                                fileResourceIds.TryAdd(md5, newItem);
                            else
                                fileResourceIds[md5] = newItem;
                        }

                        return fileID;
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Error uploading file: {0}, {1}", file, ex.Message);
                    }
                }
                return null;
            }

            public static string CreateTaskOnServer(string resourceId, string maskResourceId)
            {
                // The form fields file_id and mask_id carry the two resource ids from UploadFile;
                // channel is a fixed value.
                var form = new MultipartFormDataContent();
                form.Add(new StringContent(resourceId), "file_id");
                form.Add(new StringContent(maskResourceId), "mask_id");
                form.Add(new StringContent("windows"), "channel");

                try
                {
                    var client = new HttpClient();
                    client.DefaultRequestHeaders.Add("Accept", "application/json");
                    // Ten-second limit on the create request; .Result below blocks the calling
                    // thread until the request finishes.
                    client.Timeout = new TimeSpan(0, 0, 10);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Account.Token);
                    HttpResponseMessage response = null;
                    try
                    {
                        var url = string.Format("{0}/watermark", imageWaterMarkerTasksUrl);
                        log.ErrorFormat(url);
                        response = client.PostAsync(url, form)?.Result;
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Error in creating task: {0}", ex.Message);
                        log.ErrorFormat("Error in creating task: {0}", ex.InnerException.Message);
                        response = null;
                    }
                    if (response != null)
                    {
                        // A non-200 reply falls through to the empty-string return.
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            log.DebugFormat("Message status code: {0}", response.StatusCode);
                            response.Dispose();
                        }
                        else
                        {
                            var jsonContent = response.Content?.ReadAsStringAsync().Result;
                            var result = JsonConvert.DeserializeObject<Response>(jsonContent);
                            var strData = result.Data?.ToString();
                            log.Debug("Response data: " + strData);
                            if (!string.IsNullOrEmpty(strData))
                                return JsonConvert.DeserializeObject<ImageWaterMarkerTask>(strData)?.task_id;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Error in  getting task: {0}", ex.Message);
                }

                // An empty string, not null, signals failure from this method.
                return "";
            }

            public static void DeleteTaskOnServer(string taskId)
            {
            }

            /// <summary>
            /// Returns true once a reply envelope was parsed and false when the request or parse
            /// failed. On status -1 it returns straight away, leaving progress at 0 and imageUrl
            /// empty.
            /// </summary>
            public static bool QueryTaskResult(string taskId, out int status, out int progress, out string imageUrl)
            {
                status = 0;
                progress = 0;
                imageUrl = "";


                try
                {
                    // A task's state is read from the tasks URL followed by the task id.
                    var path = imageWaterMarkerTasksUrl + "/" + taskId ;
                    var httpWebRequest = (HttpWebRequest)WebRequest.Create(path);
                    httpWebRequest.Method = "GET";
                    httpWebRequest.Accept = "application/json";
                    httpWebRequest.KeepAlive = false;
                    httpWebRequest.Headers.Add("Authorization", "Bearer " + Account.Token);
                    using (HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse)
                    using (Stream stream = response.GetResponseStream())
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        var result = reader.ReadToEnd();
                        var repData = JsonConvert.DeserializeObject<Response>(result);
                        if (repData != null)
                        {
                            // Data is turned back into JSON text, and status, progress and
                            // target_url are each read from it on their own.
                            var jsonData = repData.Data.ToString();
                            log.Debug(jsonData);
                            JsonHelper.TryGetJsonValue<int>(jsonData, "status", out status);
                            if (status == -1)
                                return true;
                            JsonHelper.TryGetJsonValue<int>(jsonData, "progress", out progress);
                         
                            JsonHelper.TryGetJsonValue<string>(jsonData, "target_url", out imageUrl);
                            return true;
                        }
                        else
                        {
                            log.ErrorFormat("Response not got.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Error in querying task: {0}", ex.Message);
                }

                return false;
            }

            public static Image HttpDownloadImage(string url)
            {
                if (string.IsNullOrEmpty(url))
                    return null;
                try
                {
                    var httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
                    httpWebRequest.KeepAlive = false;
                    using (HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse)
                    using (Stream stream = response.GetResponseStream())
                    {
                        // A Bitmap keeps reading its stream for its whole lifetime. The body is
                        // therefore copied into a MemoryStream that outlives the disposed response
                        // stream, and rewound to 0 so decoding starts at the first byte.
                        Stream ms = new MemoryStream();
                        stream.CopyTo(ms);
                        ms.Position = 0;
                        return new Bitmap(ms);
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Error in getting image from url: {0}, {1}.", ex.Message, url);
                }

                return null;
            }


            /// <summary>
            /// Turns the event-based AliyunOssHelper upload into a blocking call. The handlers
            /// write into captured locals while this thread checks resource_id every 100 ms for up
            /// to 600 checks, about a minute. Returns null on timeout or on any error marker.
            /// </summary>
            private static string InterUploadFile(TokenInfo token, string file, Action<int> progressCallback)
            {
                var aliyunOssConfig = CreateAliyunOssConfig(token);
                if (aliyunOssConfig == null)
                    return null;

                int uploadPercent = 0;

                Action<AliyunOssHelper, AliyunOssHelper.UploadProgressChangedEventArgs> progressHandler =
                    (ss, ee) =>
                    {
                        // Forwards only steps of at least 10 points; for example, reports of 3,
                        // 12, 19 and 25 forward 12 and 25.
                        if (ee.ProgressPercentage >= uploadPercent + 10)
                        {
                            log.DebugFormat("Upload file: {0} %", ee.ProgressPercentage.ToString());
                            uploadPercent = ee.ProgressPercentage;
                            progressCallback?.Invoke(uploadPercent);
                        }
                    };

                string resource_id = null;

                Action<AliyunOssHelper, AliyunOssHelper.UploadCompletedEventArgs> completedHandler =
                     (ss, ee) =>
                     {
                         // Each failure path stores a non-null marker instead of leaving
                         // resource_id null, so the wait loop below stops at once rather than
                         // running to its timeout. The markers are turned back into null after the
                         // loop.
                         if (string.IsNullOrEmpty(ee.Response))
                         {
                             log.ErrorFormat("Upload file error: {0}", ee.Error.Message ?? "");
                             resource_id = "Empty1";
                             return;
                         }

                         try
                         {
                             log.Debug("Upload result: " + ee.Response);
                             // The upload reply uses the same envelope, and the id sits at
                             // Data.resource.resource_id.
                             var data = JsonConvert.DeserializeObject<Response>(ee.Response).Data.ToString();
                             var resourceData = JsonConvert.DeserializeObject<ResourceData>(data);
                             resource_id = resourceData?.resource != null ? resourceData.resource.resource_id : "Empty2";
                         }
                         catch (Exception ex)
                         {
                             log.Debug("Upload response exception: " + ex.ToString());
                             resource_id = "Error";
                         }
                     };

                new AliyunOssHelper(aliyunOssConfig).StartUpload(file, progressHandler, completedHandler);

                var checksTime = 0;
                while (resource_id == null && checksTime++ < 600)
                    Thread.Sleep(100);
                if (resource_id == "Empty1" || resource_id == "Empty2" || resource_id == "Error")
                {
                    log.ErrorFormat("Error in getting resource_id: {0}", resource_id);
                    resource_id = null;
                }
                return resource_id;
            }


            /// <summary>
            /// Maps the token fields onto the upload settings and returns null only for a null
            /// token. The object name is the token's images path plus a random file name with a
            /// .png suffix, so each upload gets its own object.
            /// </summary>
            static AliyunOssHelper.Config CreateAliyunOssConfig(TokenInfo token)
            {
                if (token == null)
                    return null;

                return new AliyunOssHelper.Config
                {
                    BucketName = token.bucket,
                    CallbackUrl = token.callback.callbackUrl,
                    CallbackBody = token.callback.callbackBody,
                    AccessKeyId = token.access_id,
                    AccessKeySecret = token.access_secret,
                    Endpoint = token.endpoint,
                    ExpiresIn = token.expires_in,
                    SecurityToken = token.security_token,
                    ObjectName = token.path.images + Path.GetRandomFileName() + ".png"
                };
            }


            static void InterDeleteTaskOnServer(string taskId)
            {
            }
        }
    }
}
