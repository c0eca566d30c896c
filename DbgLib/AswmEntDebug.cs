/*
 * Turns Trace output on or off for each message source according to whether a marker file exists
 * in a fixed directory. Each WriteLine call first runs CheckDebugFlag, which checks all five files
 * at most once every 10 seconds and caches the results in static flags. The switch in WriteLine
 * then prints the message only if its source's flag is set, so creating or deleting a file takes
 * effect within about 10 seconds without a restart.
 */
using System;
using System.Diagnostics;
using System.IO;
namespace DbgLib
{
    public static class AswmEntDebug
    {
        /// <summary>
        /// Each flag holds whether its marker file existed at the last successful check, and only
        /// CheckDebugFlag assigns them.
        /// </summary>
        private static bool EnableClientAgentDebug{get;set;}
        private static bool EnableMainServerDebug{get;set;}
        private static bool EnablePreloaderServiceDebug { get; set; }
        private static bool EnableWatchDogDebug { get; set; }
        private static bool EnableBIOSFlashDebug { get; set; }
        /// <summary>
        /// This starts as DateTime.MinValue, so the first CheckDebugFlag call always finds more
        /// than 10 seconds elapsed and reads the files.
        /// </summary>
        private static DateTime dtLastUpdateTime  { get; set; }
        /// <summary>
        /// Only the existence of these files is checked, never their contents.
        /// </summary>
        private static string m_DebugSettingFilePath_Agent
        {
            get { return @"C:\ASWMEntDbgDir\DebugSetting_ClientAgent.txt"; }
        }
        private static string m_DebugSettingFilePath_MainServer
        {
            get { return @"C:\ASWMEntDbgDir\DebugSetting_MainServer.txt"; }
        }
        private static string m_DebugSettingFilePath_PreloaderService
        {
            get { return @"C:\ASWMEntDbgDir\DebugSetting_PreloaderService.txt"; }
        }
        private static string m_DebugSettingFilePath_WatchDog
        {
            get { return @"C:\ASWMEntDbgDir\DebugSetting_Watchdog.txt"; }
        }
        private static string m_DebugSettingFilePath_BIOSFlash
        {
            get { return @"C:\ASWMEntDbgDir\DebugSetting_BIOSFlash.txt"; }
        }
        static AswmEntDebug()
        {
            try
            {
                CheckDebugFlag();
                // CheckDebugFlag sets this after a successful read, but setting it here also
                // delays the next attempt by 10 seconds when that read failed and cleared every
                // flag.
                dtLastUpdateTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("An error occurred: " + ex.Message);
            }
        }
        /// <summary>
        /// Undefined Debug Message source
        /// </summary>
        /// <param name="Message">message for output</param>
        public static void WriteLine(string Message)
        {
            // This goes through the NotDefine case, which prints when either the main server or
            // the client agent flag is on.
            AswmEntDebug.WriteLine(Message, DebugSource.NotDefine);
        }
        /// <summary>
        /// Debug Message with not sure exist source
        /// </summary>
        /// <param name="Message">message be print out</param>
        /// <param name="Source">The Message source</param>
        public static void WriteLine(string Message,DebugSource Source)
        {
            try
            {
                //check flag
                CheckDebugFlag();

                //take debug message source
                switch (Source)
                {
                    case DebugSource.ClinetAgent:
                        if (EnableClientAgentDebug)
                        {
                            Trace.WriteLine(Message);
                        }
                        break;

                    case DebugSource.MainServer:
                        if (EnableMainServerDebug)
                        {
                            Trace.WriteLine(Message);
                        }
                        break;

                    case DebugSource.NotDefine:
                        // Messages with no source print if either of these two marker files
                        // exists, and the other three flags have no effect on them.
                        if ((EnableMainServerDebug == true) || (EnableClientAgentDebug == true))
                        {
                            Trace.WriteLine(Message);
                        }
                        break;
                    case DebugSource.PreloaderService:
                        if ((EnablePreloaderServiceDebug == true))
                        {
                            Trace.WriteLine(Message);
                        }
                        break;
                    case DebugSource.WatchDog:
                        if ((EnableWatchDogDebug == true))
                        {
                            Trace.WriteLine(Message);
                        }
                        break;
                    case DebugSource.BIOSFlash:
                        if ((EnableBIOSFlashDebug == true))
                        {
                            Trace.WriteLine(Message);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                
                // Errors raised here are written to Trace whatever the flags are.
                Trace.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Periodic Check Debug Flag
        /// </summary>
        static void CheckDebugFlag()
        {

            try
            {
                // This limits file-system access: for example, calls at 0s, 4s and 9s share one
                // reading, and the first call at 10s or later reads the files again.
                if (DateTime.Now.Subtract(dtLastUpdateTime).TotalSeconds >= 10)
                {
                    EnableClientAgentDebug = File.Exists(m_DebugSettingFilePath_Agent);
                    EnableMainServerDebug = File.Exists(m_DebugSettingFilePath_MainServer);
                    EnablePreloaderServiceDebug = File.Exists(m_DebugSettingFilePath_PreloaderService);
                    EnableWatchDogDebug = File.Exists(m_DebugSettingFilePath_WatchDog);
                    EnableBIOSFlashDebug = File.Exists(m_DebugSettingFilePath_BIOSFlash);
                    // This is skipped if a check throws, so the timestamp stays unchanged and the
                    // next call retries at once.
                    dtLastUpdateTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                // After any failure every source stays silent until a later check succeeds.
                EnableClientAgentDebug = false;
                EnableMainServerDebug = false;
                EnablePreloaderServiceDebug = false;
                EnableWatchDogDebug = false;
                EnableBIOSFlashDebug = false;

                Trace.WriteLine(ex.ToString());
            }
        }
        
    }

    ///<sumary>
    /// Define Debug Message Resoure
    ///</sumary>
    public enum DebugSource
    {
        /// <summary>
        /// An integer cast to this enum that matches no listed value falls through WriteLine's
        /// switch and prints nothing.
        /// </summary>
        ClinetAgent,
        MainServer,
        NotDefine,
        PreloaderService,
        WatchDog,
        BIOSFlash
    }
}
