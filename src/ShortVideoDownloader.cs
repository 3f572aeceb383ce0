/*
 * Resolves a short-video page URL to a direct video URL through a remote parsing service, then
 * downloads that video into the output directory. Callers construct it with the page URL, await
 * ParseAsync to fill Info, then call Download and listen to the progress and completion events.
 * CancelDownload stops the transfer, and the completion callback then deletes the partial file.
 * LastError holds the most recent failure message.
 */
using Zenvitor.CommUtilities;
using Zenvitor.WatermarkRemover.Models;
using log4net;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;

namespace Zenvitor.WatermarkRemover
{
    class ShortVideoDownloader
    {
        /// <summary>
        /// Matching is by substring of the lowercased host, so any subdomain of a listed domain
        /// matches, and the first entry in array order wins.
        /// </summary>
        private static readonly string[] supportedHosts = { "douyin.com", "kuaishou.com", "iesdouyin.com", "ixigua.com", "toutiao.com", "365yg.com", "huoshan.com", "weishi.qq.com", "pipix.com" };

        private ILog log = LogManager.GetLogger(typeof(ShortVideoDownloader));

        private delegate Task<DormemexShortVideo> ParseMethodDelegate(string url);
        private ParseMethodDelegate[] parseMethods = new ParseMethodDelegate[2];

        private string originalUrl;
        /// <summary>
        /// Read by the completion callback to decide whether to delete the partial temp file.
        /// </summary>
        private bool isCanceled = false;
        private EasyHttp easyhttp;

        public class VideoInfo
        {
            public string Url { get; set; }
            public string VideoUrl { get; set; }
            public string Description { get; set; }

            public string ToDescText()
            {
                return Url + "\n" + Description;
            }
        }

        public string LastError { get; private set; }
        public ShortVideoDownloader.VideoInfo Info { get; private set; }
        public string DownloadedFile { get; private set; }
        public bool IsDownloading { get; private set; }

        /// <summary>
        /// Both events start with empty handlers, so raising them with no subscribers does not
        /// throw.
        /// </summary>
        public event Action<int> DownloadProgressChanged = (int c) => { };
        public event Action<bool> DownloadCompleted = (bool c) => { };

        public ShortVideoDownloader(string url)
        {
            originalUrl = url;
        }

        /// <summary>
        /// A malformed or relative URL makes the Uri constructor throw, which returns false with
        /// host set to "". A valid URL whose host matches no entry returns false with host null,
        /// from FirstOrDefault.
        /// </summary>
        public static bool IsSupportedUrl(string url, out string host)
        {
            host = "";
            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    string h = new Uri(url).Host?.ToLower();
                    if (!string.IsNullOrEmpty(h))
                    {
                        host = supportedHosts.FirstOrDefault(s => h.Contains(s));
                        return !string.IsNullOrEmpty(host);
                    }
                }
                catch
                {
                }
            }

            return false;
        }

        /// <summary>
        /// A null parse result leaves LastError as the exception message, or empty when no
        /// exception occurred, as with a non-200 response or status 0. If the response has no data
        /// object, building Info throws and the method returns false.
        /// </summary>
        public async Task<bool> ParseAsync()
        {
            LastError = "";
            if (string.IsNullOrEmpty(originalUrl))
            {
                LastError = "Error: Url is empty.";
                return false;
            }

            DormemexShortVideo videoResult = null;
            string error = "";
            try
            {
                videoResult = await InnerParseAsync(originalUrl);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error in parse: {0}, {1}", originalUrl, ex.Message);
                error = "Error: " + ex.Message;
            }

            if (videoResult == null)
            {
                LastError = error;
                return false;
            }

            try
            {
                Info = new VideoInfo()
                {
                    Url = originalUrl,
                    Description = videoResult.data.description,
                    VideoUrl = videoResult.data.video_url,
                };
            }
            catch (Exception ex)
            {
                log.WarnFormat("Error while parsing brand and model: {0}.", ex.Message);
                LastError = "Error: Output data content not right.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Without a parsed video URL this returns without raising any event. Otherwise the outcome
        /// arrives later through DownloadCompleted, except when directory creation fails, which
        /// reports false immediately.
        /// </summary>
        public void Download()
        {
            if (string.IsNullOrEmpty(Info?.VideoUrl))
            {
                return;
            }

            isCanceled = false;
            IsDownloading = true;
            string desc = FileNameHelper.RemoveErrorChars(Info.Description);
            // Characters not allowed in file names are removed first, and then the description is
            // cut to 80 characters, so a 120-character description keeps its first 80.
            if (desc.Length > 80)
            {
                desc = desc.Substring(0, 80);
            }

            string filePath = Path.Combine(AppConfig.OutputDir, desc + ".mp4");
            string dir = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(dir))
            {
                Utils.CreateDirectory(dir);
                if (!Directory.Exists(dir))
                {
                    log.ErrorFormat("Failed to create dir: {0}", dir);
                    IsDownloading = false;
                    DownloadCompleted(false);
                    return;
                }
            }

            // A new client is made for each download and kept so CancelDownload can reach it.
            easyhttp = new EasyHttp();
            easyhttp.DownloadFileAsync(
                Info.VideoUrl,
                (ss, ee) =>
                {
                    DownloadProgressChanged(ee.ProgressPercentage);
                },
                (ss, ee) =>
                {
                    // On success, DownloadedFile comes from the callback's file name and the trial
                    // download count is saved. On error, LastError takes the error message.
                    IsDownloading = false;
                    if (ee.Error == null)
                    {
                        DownloadedFile = ee.FileName;
                        DownloadCompleted(true);
                        TrialHelper.SaveShortVideoDownloadCount();
                    }
                    else
                    {
                        LastError = ee.Error.Message;
                        DownloadCompleted(false);
                    }

                    if (isCanceled)
                    {
                        // The partial download is the target path with ".temp" appended, and it is
                        // removed only after a cancel.
                        FileDirectoryHelper.TryDelFile(filePath + ".temp");
                    }
                },
                force: false, path: filePath);
        }
        /// <summary>
        /// Called before Download has created a client, this only sets the flag.
        /// </summary>
        public void CancelDownload()
        {
            if (easyhttp != null)
            {
                easyhttp.CancelDownload();
            }

            isCanceled = true;
        }

        /// <summary>
        /// Returns the 32-character MD5 of the original URL, a fixed salt and the timestamp. The
        /// server checks it against the ts field sent alongside.
        /// </summary>
        string GetAuth(string nowTimeStamp)
        {
            string salt = "SALT_PLACEHOLDER";
            return Utils.MD5(originalUrl + salt + nowTimeStamp, 32);
        }

        /// <summary>
        /// The timestamp and its hash go into a JSON body with the URL. The synchronous Post runs
        /// on a pool thread, so the caller is not blocked. A response counts only on HTTP 200 with
        /// a nonzero status; anything else returns null.
        /// </summary>
        async Task<DormemexShortVideo> InnerParseAsync(string url)
        {
            DormemexShortVideo result = null;
            long ts = TimeHelper.DateTimeToTimeStamp(DateTime.Now);
            string auth = GetAuth(ts.ToString());
            string postJson = string.Format("{{\"url\":\"{0}\",\"ts\":\"{1}\",\"hash\":\"{2}\"}}", url, ts, auth);

            var ret = await Task.Run(() =>
            {
                return EasyHttp.Post("https://videoparser.example/client/videos", postJson, null, "application/json");
            });

            if (ret.StatusCode == 200)
            {
                var videoResult = JsonConvert.DeserializeObject<DormemexShortVideo>(ret.Html);
                if (videoResult.status != 0)
                {
                    result = videoResult;
                }
            }

            return result;
        }
    }
}
