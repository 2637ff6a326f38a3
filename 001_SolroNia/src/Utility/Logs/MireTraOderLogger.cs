/*
 * Wraps one NLog logger that writes to a text file in the app data folder, and also reports errors
 * with exceptions to App Center Crashes. InitLogger must run first, because it sets the file path
 * used by ClearLog and GetLogString and the file target the logger writes to.
 */
using Microsoft.AppCenter.Crashes;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using System;
using System.Diagnostics;
using System.IO;
using Xamarin.Forms;

namespace SolroNia.Utility.Logs
{
    public class MireTraOderLogger
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        private static string _fileName = string.Empty;

        public static void InitLogger()
        {
            try
            {
                var config = new LoggingConfiguration();
                _fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MireTraOderLogger.txt");

                // KeepFileOpen keeps the handle between writes. ArchiveAboveSize is 10 * 1024 =
                // 10,240 bytes, so the file rolls over at about 10 KB.
                var fileTarget = new FileTarget("logfile")
                {
                    FileName = _fileName,
                    KeepFileOpen = true,
                    LineEnding = LineEndingMode.CRLF,
                    ArchiveAboveSize = 10 * 1024
                };
                // Each line holds the long date, the logger name and the message, followed by the
                // full exception text when there is one.
                fileTarget.Layout = NLog.Layouts.Layout.FromString("${longdate} ${logger} ${message}${exception:format=ToString}");
                // Levels Debug through Error are written; Trace and Fatal fall outside this rule.
                config.AddRule(LogLevel.Debug, LogLevel.Error, fileTarget, "*");
                if (LogManager.Configuration == null)
                {
                    LogManager.Configuration = new LoggingConfiguration();
                }
                // Assigning Configuration reconfigures loggers that already exist, including the
                // static _logger created before this ran.
                LogManager.Configuration = config;
            }
            catch (Exception)
            {
                // Setup failures are not rethrown.
                Debugger.Break();
            }
        }

        public static void ClearLog()
        {
            if (File.Exists(_fileName))
            {
                // Empties the file rather than deleting it.
                File.WriteAllText(_fileName, string.Empty);
            }
        }

        public static string GetLogString()
        {
            if (File.Exists(_fileName))
            {
                return File.ReadAllText(_fileName);
            }
            return string.Empty;
        }

        #region Method
        /// <summary>
        /// Logging for Debug
        /// </summary>
        public static void Debug(string text, string args)
        {
            // args fills a {0} placeholder in text, in NLog's format style.
            _logger.Debug(text, args);
        }

        public static void Debug(string text)
        {
            _logger.Debug(text);
        }

        /// <summary>
        /// Logging for Error or Exception
        /// </summary>
        public static void Error(string text, Exception ex)
        {
            try
            {
                // The exception and text are written to the file, then sent to App Center. If
                // sending throws, the entry is written again with the sending exception.
                _logger.Error(ex, text);
                Crashes.TrackError(ex);
            }
            catch (Exception exx)
            {
                _logger.Error(exx, text);
            }
        }

        public static void Error(string text, string messageError)
        {
            _logger.Error(messageError, text);
        }

        /// <summary>
        /// Logging for Information
        /// </summary>
        public static void Info(string text, string args)
        {
            _logger.Info(text, args);
        }
        #endregion

    }
}
