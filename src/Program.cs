/*
 * Runs the application's startup, message loop and shutdown in a fixed order. It publishes the
 * user data path, starts logging, loads config, and exits early if another instance is already
 * running. It then hooks exception logging, starts the media library mirror and the shared native
 * layer, and applies launcher authorization before account setup. After the main form closes, the
 * same subsystems are shut down and the config is saved.
 */
using Zenvitor.CommUtilities;
using Zenvitor.CommUtilities.Native;
using Zenvitor.CommUtilities.Native.Common;
using Zenvitor.CommUtilities.Native.Unlimited;
using Zenvitor.WatermarkRemover.WXFFMPEG;
using Zenvitor.WinAPI;
using log4net;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover
{
    static class Program
    {
        static ILog log;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // This runs before any other startup step, so every later step, and any child process
            // this one starts, inherits the path.
            Environment.SetEnvironmentVariable("WatermarkRemoverUserAppDataPath", AppConfig.UserAppDataPath);

            log = LogManager.GetLogger("MainLog");
            log.Info("App starting...");
            LogEnvironmentInfo();
            AppConfig.LoadConfig();

            // A second instance exits here, before language, native or account setup runs.
            CheckProgramUnique();
            LanguageHelper.Initialize();

            // With CatchException, UI-thread exceptions go to the ThreadException handler and the
            // app keeps running.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (o, e) =>
            {
                log?.Error("Thread Exception: " + e.Exception.ToString());
            };
            // This only logs; an exception on a non-UI thread still ends the process.
            AppDomain.CurrentDomain.UnhandledException += (o, e) =>
            {
                log?.Error("Domain Exception: " + e.ExceptionObject.ToString());
            };
            // Marking the exception observed stops the runtime's escalation policy from treating
            // it as unhandled.
            TaskScheduler.UnobservedTaskException += (o, e) =>
            {
                log.Error("TaskScheduler Exception: " + e.Exception.ToString());
                e.SetObserved();
            };

            // Paired with WXDeviceDeinitMirror after the message loop ends; its log goes under the
            // user data path.
            WXMediaLib.WXDeviceInitMirror(Path.Combine(AppConfig.UserAppDataPath, "log\\Delogo.log"));

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Each getter returns null if building its info throws, so Init can receive null
            // arguments.
            CommNative.Init(GetCommAppNativeInfo(), GetCommProductNativeInfo(), GetCommWindowNativeInfo());
            // Registered after Init, so every language change re-sends product info and language
            // to an already initialized native layer, then rebuilds account limits.
            LanguageHelper.LanguageChanged += () =>
            {
                CommNative.UpdateProductInfo(GetCommProductNativeInfo(), AppConfig.AppLanguage, App.Name);
                CommNative.UpdateLanguage(AppConfig.AppLanguage);
                Account.InitLimites();
            };
            // This runs before Account.Initialize so that a language and app type supplied by the
            // launcher are in place first. Its ChangeLanguage call can raise the LanguageChanged
            // handler registered just above.
            UnlimitedAuthorizeCheck();
            Account.Initialize();
            Account.InitLimites();
            // The task sleeps 30 seconds on its own thread, then starts the service call. Nothing
            // awaits it, so a failure surfaces only through the UnobservedTaskException handler.
            Task task = new Task(() =>
            {
                Thread.Sleep(30 * 1000);
                AdvertisementService.RunActiveExeAsync();
            });
            task.Start();

            // This blocks until the main form closes, and only then does the cleanup below run.
            Application.Run(MainForm.Instance);

            WXMediaLib.WXDeviceDeinitMirror();
            AppConfig.SaveConfig();
            CommNative.Dispose();
            // Releasing the single-instance mutex lets a later launch pass CheckProgramUnique.
            SingleInstance.ReleaseMutex();
            log.Info("App exiting...");
        }

        static void LogEnvironmentInfo()
        {
            log.InfoFormat("System: {0} {1}, {2}.", Environment.OSVersion.ToString(), Environment.Is64BitOperatingSystem ? "64bit" : "32bit", CultureInfo.InstalledUICulture.Name);
            log.InfoFormat("App: {0}, {1}.", App.CommonName, App.Version);
        }

        /// <summary>
        /// If the mutex already exists, this asks the running instance's window, whose handle is
        /// read from config, to show itself, and then exits with code 1 whether or not that worked.
        /// A handle of 0 skips the send. Any exception is swallowed, and startup continues.
        /// </summary>
        static void CheckProgramUnique()
        {
            try
            {
                if (!SingleInstance.CreateMutex())
                {
                    int nHandle = AppConfig.GetMainWindowHandle();
                    if (nHandle == 0 || !Win32.SendArgs((IntPtr)nHandle, "SHOW_MAIN_WINDOW"))
                    {
                        log.InfoFormat("Failed to notify main window, {0}.", nHandle);
                    }

                    Environment.Exit(1);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This changes state only when the launcher authorized this run, overriding the configured
        /// language and app type.
        /// </summary>
        static void UnlimitedAuthorizeCheck()
        {
            NativeUnlimited.AuthorizeCheck();
            if (NativeUnlimited.LaunchedByUnlimited)
            {
                App.StartedByUnlimited = true;
                AppConfig.AppLanguage = NativeUnlimited.AuthorizedAppLanguage;
                AppConfig.SetAppType(NativeUnlimited.AuthorizedAppType);
                log.InfoFormat("Started by Unlimited, {0}, {1}.", AppConfig.AppLanguage, AppConfig.AppType);
                LanguageHelper.ChangeLanguage(AppConfig.AppLanguage);
            }
        }

        /// <summary>
        /// AppVersion keeps the text before the first '(', trimmed, so "2.1.0 (Build 5)" becomes
        /// "2.1.0". Any failure returns null.
        /// </summary>
        static CommAppInfo GetCommAppNativeInfo()
        {
            try
            {
                return new CommAppInfo()
                {
                    AppID = App.ProductID,
                    Name = ProductService.GetCommProductIdentify(App.ProductID),
                    LocalizedName = ProductService.GetProductInfo(App.ProductID, AppConfig.AppLanguage).Name,
                    AppType = AppConfig.AppType,
                    AppVersion = App.Version.Split('(')[0].Trim(),
                    Language = AppConfig.AppLanguage,
                };
            }
            catch
            {
                return null;
            }
        }
        static CommProductInfo GetCommProductNativeInfo()
        {
            try
            {
                return new CommProductInfo()
                {
                    HomeUrl = App.ProductInfo.HomeUrl,
                    ProductUrl = App.ProductInfo.ProductUrl,
                    ForumUrl = App.ProductInfo.ForumUrl,
                    FAQUrl = App.ProductInfo.FAQUrl,
                    SupportUrl = App.ProductInfo.SupportUrl,
                    StoreUrl = App.ProductInfo.StoreUrl,
                };
            }
            catch
            {
                return null;
            }
        }
        static CommWindowInfo GetCommWindowNativeInfo()
        {
            try
            {
                return new CommWindowInfo()
                {
                    Icon = ResMgr.Table.AppIcon,
                };
            }
            catch
            {
                return null;
            }
        }
    }
}
