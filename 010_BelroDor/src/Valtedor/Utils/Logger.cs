/*
 * Appends log lines to one file through Trace. The static constructor runs once on first use: it
 * creates the folder, deletes the file once it has reached the size limit, and adds a UTF-8
 * listener. LogInfo and LogError pass a level plus the caller's file and member names to Log,
 * which formats them into one line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace Valtedor.Utils
{
    /// <summary>
    /// Writes to Notifier.log under LocalApplicationData\Valtedor\Logs through Trace, so any other
    /// Trace output in the process lands there too.
    /// </summary>
    public static class Logger
    {
        private static readonly string ApplicationLogPath;
        /// <summary>
        /// Size limit in bytes, about 10 MB. It is checked only when the class initializes, so a
        /// long run may grow the file past it.
        /// </summary>
        private const long LOG_FILE_MAX_SIZE = 10000000;
        static Logger()
        {
            ApplicationLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Valtedor\\Logs");
            if (!Directory.Exists(ApplicationLogPath))
            {
                Directory.CreateDirectory(ApplicationLogPath);
            }

            var logFilePath = Path.Combine(ApplicationLogPath, "Notifier.log");
            Console.WriteLine("LogFilePath:" + logFilePath);

            var logFile = new FileInfo(logFilePath);
            if (logFile.Exists && logFile.Length >= LOG_FILE_MAX_SIZE)
            {
                try
                {
                    // If deletion fails, the old file is kept and appended to.
                    logFile.Delete();
                }
                catch (Exception) { }

            }

            try
            {
                var encoding = GetEncodingWithFallback(new UTF8Encoding(false));
                // The file is opened in append mode. If opening fails, for example because the
                // file is locked, no listener is added and lines reach only the other Trace
                // listeners.
                TextWriter tw = new StreamWriter(logFilePath, true, encoding, 4096);
                Trace.Listeners.Add(new TextWriterTraceListener(tw));
            }
            catch (Exception) { }

            Trace.AutoFlush = true;
        }

        private static Encoding GetEncodingWithFallback(Encoding encoding)
        {
            // Works on a clone so the caller's encoding is left unchanged; characters it cannot
            // encode, such as a lone surrogate, are written as "?".
            Encoding fallbackEncoding = (Encoding)encoding.Clone();
            fallbackEncoding.EncoderFallback = EncoderFallback.ReplacementFallback;
            fallbackEncoding.DecoderFallback = DecoderFallback.ReplacementFallback;
            return fallbackEncoding;
        }

        public static void LogInfo(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "")
        {
            Log(message, "INFO", memberName, Path.GetFileName(sourceFilePath));
        }

        public static void LogError(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "")
        {
            Log(message, "ERROR", memberName, Path.GetFileName(sourceFilePath));
        }

        public static void LogError(string message, Exception e, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "")
        {
            // The null-conditional accesses mean a null exception yields empty message and
            // stack-trace parts instead of throwing.
            Log(message + System.Environment.NewLine + e?.Message + System.Environment.NewLine + "Inner exception: " + e?.InnerException?.Message + System.Environment.NewLine + "Stack trace: " + System.Environment.NewLine + e?.StackTrace, "ERROR", memberName, Path.GetFileName(sourceFilePath));
        }

        private static void Log(string message, string type, string functionName, string fileName)
        {
            Trace.Write(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
            Trace.Write(" ");
            Trace.Write("[" + type + "]");
            Trace.Write(" ");
            // A line looks like: <day/month/year 24-hour time> [INFO]
            // [NotificationService.cs::OnNotification] message.
            Trace.Write("[" + fileName + "::" + functionName + "]");
            Trace.Write(" ");
            Trace.WriteLine(message);
        }
    }
}
