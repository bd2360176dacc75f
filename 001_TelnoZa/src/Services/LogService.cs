using NLog;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TelnoZa.Contracts;
using Xamarin.Essentials;

namespace TelnoZa.Services
{
    public class LogService : ILogService
    {
        private LogFactory _logFactory;
        private string _loggerId;
        private string _source;
        private string _logsFolder;

        public string LogFolder => _logsFolder;

        public void Initialize(string sessionId = null, string source = null)
        {
            try
            {
                _loggerId = sessionId ?? Guid.NewGuid().ToString();
                _source = source ?? $"{DeviceInfo.Platform}: {DeviceInfo.Version}; Version: {VersionTracking.CurrentVersion} ({VersionTracking.CurrentBuild})";
                
                using var stream = typeof(LogService).Assembly.GetManifestResourceStream("TelnoZa.nlog.config");
                using var reader = new StreamReader(stream);

                var config = NLog.Config.XmlLoggingConfiguration.CreateFromXmlString(reader.ReadToEnd());
                _logFactory = new LogFactory(config);

                var fileTarget = config.AllTargets.FirstOrDefault(x => x.GetType() == typeof(NLog.Targets.FileTarget)) as NLog.Targets.FileTarget;

                var logEvent = LogEventInfo.CreateNullEvent();
                var fileName = fileTarget.FileName.Render(logEvent);

                _logsFolder = System.IO.Path.GetDirectoryName(fileName);
                if (File.Exists(fileName))
                {
                    var lines = File.ReadAllLines(fileName);
                    var lastLine = lines?.LastOrDefault();
                    Console.WriteLine($"Last log message: {lastLine}");
                }
            }
            catch (Exception)
            {
                throw;
            }

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        public void Trace(string name, string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = -1, [System.Runtime.CompilerServices.CallerFilePath] string filePath = null)
        {
            GetLogger(name, memberName, lineNumber, filePath)?.Trace(ex, message);
        }

        public void Debug(string name, string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = -1, [System.Runtime.CompilerServices.CallerFilePath] string filePath = null)
        {
#if DEBUG
            System.Diagnostics.Debug.WriteLine($"{name} [{memberName}:{lineNumber}] {message}");
#endif
            GetLogger(name, memberName, lineNumber, filePath)?.Debug(ex, message);
        }

        public void Info(string name, string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = -1, [System.Runtime.CompilerServices.CallerFilePath] string filePath = null)
        {
            GetLogger(name, memberName, lineNumber, filePath)?.Info(ex, message);
        }

        public void Warn(string name, string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = -1, [System.Runtime.CompilerServices.CallerFilePath] string filePath = null)
        {
            GetLogger(name, memberName, lineNumber, filePath)?.Warn(ex, message);
        }

        public void Error(string name, string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = -1, [System.Runtime.CompilerServices.CallerFilePath] string filePath = null)
        {
#if DEBUG
            System.Diagnostics.Debug.WriteLine($"{name} [{memberName}:{lineNumber}] {message}. Error:{ex}");
#endif 
            GetLogger(name, memberName, lineNumber, filePath)?.Error(ex, message);
        }

        public void Fatal(string name, string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = -1, [System.Runtime.CompilerServices.CallerFilePath] string filePath = null)
        {
#if DEBUG
            System.Diagnostics.Debug.WriteLine($"{name} [{memberName}:{lineNumber}] {message}. Error:{ex}");
#endif
            GetLogger(name, memberName, lineNumber, filePath)?.Fatal(ex, message);
        }

        private Logger GetLogger(string name, string memberName, int lineNumber, string filePath, [System.Runtime.CompilerServices.CallerFilePath] string loggerFilePath = null)
        {
            var assemblyFolder = loggerFilePath.Replace("Services/LogService.cs", "");
            filePath = filePath.Replace(assemblyFolder, "");
            return _logFactory?.GetLogger(name)
                               .WithProperty("MemberName", memberName)
                               .WithProperty("LineNumber", lineNumber)
                               .WithProperty("FilePath", filePath)
                               .WithProperty("LoggerId", _loggerId)
                               .WithProperty("Source", _source);
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Fatal("FatalException", $"Observed: {e.Observed}", e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = e.ExceptionObject as Exception;
            Fatal("FatalException", $"Terminating: {e.IsTerminating}", exception);
        }

        public void Trace(object sender, string message = null, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = -1, [System.Runtime.CompilerServices.CallerFilePath] string filePath = null)
        {
            Trace(sender?.GetType()?.Name, message, ex, memberName, lineNumber, filePath);
        }

        public void Debug(object sender, string message = null, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = -1, [System.Runtime.CompilerServices.CallerFilePath] string filePath = null)
        {
            Debug(sender?.GetType()?.Name, message, ex, memberName, lineNumber, filePath);
        }

        public void Info(object sender, string message = null, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = -1, [System.Runtime.CompilerServices.CallerFilePath] string filePath = null)
        {
            Info(sender?.GetType()?.Name, message, ex, memberName, lineNumber, filePath);
        }

        public void Warn(object sender, string message = null, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = -1, [System.Runtime.CompilerServices.CallerFilePath] string filePath = null)
        {
            Warn(sender?.GetType()?.Name, message, ex, memberName, lineNumber, filePath);
        }

        public void Error(object sender, string message = null, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = -1, [System.Runtime.CompilerServices.CallerFilePath] string filePath = null)
        {
            Error(sender?.GetType()?.Name, message, ex, memberName, lineNumber, filePath);
        }

        public void Fatal(object sender, string message = null, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string memberName = null, [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = -1, [System.Runtime.CompilerServices.CallerFilePath] string filePath = null)
        {
            Fatal(sender?.GetType()?.Name, message, ex, memberName, lineNumber, filePath);
        }
    }
}
