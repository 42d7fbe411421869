using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using NLog;
using NLog.Config;
using NLog.Targets;
using System.IO;

namespace LogHelper
{
    public class LogWrapper
    {
        private string _configFolderPath;
        private NLog.Logger _nLogLogger;
        private string _loggerName;
        private string _accountId;
        private string _applicationId;

        public LogWrapper(string pAccountId, string pApplicationId, string pConfigFolderPath = "")
        {
            if (string.IsNullOrEmpty(pAccountId) || string.IsNullOrWhiteSpace(pAccountId))
            {
                throw new ArgumentNullException("Parameter pAccountId cannot be null.");
            }
            _accountId = pAccountId;
            if (string.IsNullOrEmpty(pApplicationId) || string.IsNullOrWhiteSpace(pApplicationId))
            {
                throw new ArgumentNullException("Parameter pApplicationId cannot be null.");
            }
            _applicationId = pApplicationId;
            _loggerName = GetLoggerName(pApplicationId, pConfigFolderPath);
            if (!string.IsNullOrEmpty(pConfigFolderPath) && !string.IsNullOrWhiteSpace(pConfigFolderPath))
            {
                _configFolderPath = pConfigFolderPath;
                LogManager.Configuration = new XmlLoggingConfiguration(Path.Combine(_configFolderPath, "NLog.config"), false);
            }
            InitializeVariables();
        }

        private void InitializeVariables()
        {
            _nLogLogger = LogManager.GetLogger(_loggerName);
        }

        private string GetLoggerName(string pApplicationId, string pConfigFolderPath)
        {
            string loggerName = "none";
            string appidLoggerMappingFile = "appid-logger-mapping.config";
            string tempPath = string.Empty;
            if (!string.IsNullOrEmpty(pConfigFolderPath))
            {
                tempPath = pConfigFolderPath;
            }
            else
            {
                tempPath = Path.GetDirectoryName(Assembly.GetAssembly(typeof(NLog.Logger)).Location);
            }
            appidLoggerMappingFile = Path.Combine(tempPath, appidLoggerMappingFile);
            if (File.Exists(appidLoggerMappingFile))
            {
                string[] lines = File.ReadAllLines(appidLoggerMappingFile);
                if (lines.Length > 0)
                {
                    foreach (string line in lines)
                    {
                        string[] keyval = line.Split('=');
                        if (string.Compare(keyval[0], pApplicationId, true) == 0)
                        {
                            loggerName = keyval[1];
                            break;
                        }
                    }
                }
            }
            return loggerName;
        }

        public void Log(LogType pLogType, string pMessage, params object[] args)
        {
            Log(pLogType, null, null, pMessage, args);
        }
        public void Log(LogType pLogType, Exception pException, string pMessage, params object[] args)
        {
            Log(pLogType, null, pException, pMessage, args);
        }

        public void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, string pMessage, params object[] args)
        {
            Log(pLogType, pExtendedColumns, null, pMessage, args);
        }

        public void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            LogLevel logLevel = LogLevel.Off;
            switch (pLogType)
            {
                case LogType.Trace:
                    logLevel = LogLevel.Trace;
                    break;
                case LogType.Debug:
                    logLevel = LogLevel.Debug;
                    break;
                case LogType.Info:
                    logLevel = LogLevel.Info;
                    break;
                case LogType.Warn:
                    logLevel = LogLevel.Warn;
                    break;
                case LogType.Error:
                    logLevel = LogLevel.Error;
                    break;
                case LogType.Fatal:
                    logLevel = LogLevel.Fatal;
                    break;
            }
            LogEventInfo logEventInfo = new LogEventInfo(logLevel, _loggerName, string.Format(pMessage, args)); 
            logEventInfo.Exception = pException;
            logEventInfo.Properties.Add("accountid", _accountId);
            logEventInfo.Properties.Add("applicationid", _applicationId);
            if (pExtendedColumns != null)
            {
                foreach (KeyValuePair<object, object> keyval in pExtendedColumns)
                    logEventInfo.Properties.Add(keyval.Key, keyval.Value);
            }
            _nLogLogger.Log(typeof(LogWrapper), logEventInfo);
        }
    }
    public enum LogType
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
