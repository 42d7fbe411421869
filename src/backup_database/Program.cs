/*
 * Entry point of the backup utility. It picks the family name, log service name and service list
 * from the executable's path, registers a fallback resolver for the logging library, then
 * snapshots which of the family's Windows services are running into _services. With two matching
 * arguments it runs a silent backup to the given folder; otherwise it opens frmMain, which reads
 * _appFamily, _appName and _services. Both paths stop every service recorded as Running, run
 * Backup, and restart the stopped ones in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;

using Ionic.Zip;

using RENRATO.Helpers;

using LogHelper;

namespace backup_database {
    static class Program {

        internal static string _appFamily;
        internal static string _appName;
        private static Backup _backup;
        private static LogWrapper _logWrapper;

        public static Dictionary<string, ServiceControllerStatus> _services;

        [STAThread]
        static void Main(string[] args) {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string lsServiceName;
            // Determine Family, and other startup values
            _appFamily = "Globodox";
            lsServiceName = "GdxBackup";
            if (System.Reflection.Assembly.GetExecutingAssembly().Location.Contains("sohodox")) {
                _appFamily = "Sohodox";
                lsServiceName = "SdxBackup";
            }
            _appName = string.Format("{0} - Database Backup Utility", _appFamily);
            // Registered before LogWrapper is constructed, so a failed load of an assembly whose
            // name starts with nlog goes through CurrentDomain_AssemblyResolve.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            _logWrapper = new LogWrapper("000000", lsServiceName, "");

            // Determine silent mode
            bool lbSilent = false;
            // Silent mode needs exactly two arguments in this order, e.g. /silent
            // /backupfolder=D:\Backups. Any other shape, including extra arguments, opens the form
            // instead.
            if (args.Length > 0) {
                if (args.Length == 2) {
                    if (args[0] == "/silent" && args[1].StartsWith("/backupfolder=")) {
                        lbSilent = true;
                    }
                }
            }
            // Load list of important services: STATUS
            LoadServices();
            // Start of silent backup
            if (lbSilent) {
                Log(LogType.Info, null, null, "Silent backup invoked");
                // The whole second argument is passed along, and SilentBackup strips the
                // /backupfolder= prefix itself.
                SilentBackup(args[1]);
            }
            // Start of interactive mode
            else {
                Application.Run(new frmMain());
            }
        }

        /// <summary>
        /// Runs the backup with no UI, logging progress instead of showing it. Services recorded as
        /// Running are stopped and marked Stopped first. The finally block starts each service
        /// marked Stopped, so they come back even when the backup throws. Data DBs are chosen from
        /// the reader without prompting, and the request for the mysqldump location is cancelled.
        /// </summary>
        private static void SilentBackup(string pBackupFolder) {
            List<string> lsServices = new List<string>(_services.Keys);

            try {
                AppHelper.ServiceStatusUpdate += AppHelper_ServiceStatusUpdate;
                pBackupFolder = pBackupFolder.Replace("/backupfolder=", "");
                // The backup goes into a subfolder named with the family and the day in dd MMM
                // yyyy form, so runs on the same day share one folder.
                string lsBackupFolder = string.Format(@"{0}\Backup of {1} databases as on {2}", pBackupFolder, _appFamily, DateTime.Now.ToString("dd MMM yyyy"));
                Log(LogType.Info, null, null, string.Format("BackupFolder='{0}'", lsBackupFolder));
                if (!Directory.Exists(lsBackupFolder))
                    Directory.CreateDirectory(lsBackupFolder);
                _backup = new Backup();
                _backup.Progress += _backup_Progress;
                _backup.LocateMySQLDump += _backup_LocateMySQLDump;
                _backup.SelectDataDbs += _backup_SelectDataDbs;
                Log(LogType.Info, null, null, string.Format("Stopping {0} services...", _appFamily));
                for (int i = 0; i < lsServices.Count; i++) {
                    string lsService = lsServices[i];
                    // GetServiceStatus stores Paused for any service that was not running, so only
                    // services recorded as Running are stopped here. Marking them Stopped is what
                    // lets the finally block find them again.
                    if (_services[lsService] != System.ServiceProcess.ServiceControllerStatus.Paused &&
                        _services[lsService] == System.ServiceProcess.ServiceControllerStatus.Running) {
                        AppHelper.StopService(lsService, 180);
                        _services[lsService] = System.ServiceProcess.ServiceControllerStatus.Stopped;
                    }
                }
                _backup.StartBackup(lsBackupFolder);
                Log(LogType.Info, null, null, "Backup completed");
            } catch (Exception ex) {
                // Exceptions are logged and not rethrown, so a failed silent backup still restarts
                // services and Main returns normally.
                Log(LogType.Error, null, ex, ex.Message);
                Log(LogType.Info, null, null, "Backup Failed");
            } finally {
                Log(LogType.Info, null, null, string.Format("Starting {0} services...", _appFamily));
                for (int i = 0; i < lsServices.Count; i++) {
                    string lsService = lsServices[i];
                    if (_services[lsService] != System.ServiceProcess.ServiceControllerStatus.Paused &&
                        _services[lsService] == System.ServiceProcess.ServiceControllerStatus.Stopped) {
                        AppHelper.StartService(lsService, 180);
                    }
                }
                AppHelper.ServiceStatusUpdate -= AppHelper_ServiceStatusUpdate;
            }
        }

        /// <summary>
        /// Copies AppHelper service events into the log. It is subscribed only for the duration of
        /// SilentBackup.
        /// </summary>
        private static void AppHelper_ServiceStatusUpdate(object sender, ServiceStatusEventArgs e) {
            switch (e.Status) {
                case ServiceStatusEventArgs.ServiceStatus.Starting: {
                        Log(LogType.Info, null, null, string.Format("Starting {0}...", e.ServiceName));
                        break;
                    }
                case ServiceStatusEventArgs.ServiceStatus.Stopping: {
                        Log(LogType.Info, null, null, string.Format("Stopping {0}...", e.ServiceName));
                        break;
                    }
                case ServiceStatusEventArgs.ServiceStatus.Success: {
                        Log(LogType.Info, null, null, "Success");
                        break;
                    }
                case ServiceStatusEventArgs.ServiceStatus.Failed: {
                        Log(LogType.Info, null, null, "Failed");
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds the data DB list from every reader row except DBListID 1, without asking the
        /// user. A null optional column leaves that DBInfo property at its default. The stored
        /// password is kept in SecurePassword and decrypted into Password with NUL padding trimmed
        /// from both ends. DBServerPort is read as a string and converted with Convert.ToInt32.
        /// </summary>
        private static void _backup_SelectDataDbs(object sender, DataDbSelectionEventArgs e) {
            if (e.Reader.HasRows) {
                DBInfo lDBInfo = null;
                while (e.Reader.Read()) {
                    int liDBListID = e.Reader.GetInt32(e.Reader.GetOrdinal("DBListID"));
                    if (liDBListID == 1)
                        continue;
                    int liDbType = e.Reader.GetInt32(e.Reader.GetOrdinal("DBType"));
                    lDBInfo = new DBInfo();
                    lDBInfo.Name = e.Reader.GetString(e.Reader.GetOrdinal("DBName"));
                    lDBInfo.Location = e.Reader.GetString(e.Reader.GetOrdinal("DBLocation"));
                    if (!e.Reader.IsDBNull(e.Reader.GetOrdinal("DBUserName")))
                        lDBInfo.UserName = e.Reader.GetString(e.Reader.GetOrdinal("DBUserName"));
                    if (!e.Reader.IsDBNull(e.Reader.GetOrdinal("DBPassword"))) {
                        lDBInfo.SecurePassword = e.Reader.GetString(e.Reader.GetOrdinal("DBPassword"));
                        lDBInfo.Password = MultiUser.DecryptPassword(lDBInfo.SecurePassword);
                        lDBInfo.Password = lDBInfo.Password.Trim('\0');
                    }
                    if (!e.Reader.IsDBNull(e.Reader.GetOrdinal("DBServerPort")))
                        lDBInfo.Port = Convert.ToInt32(e.Reader.GetString(e.Reader.GetOrdinal("DBServerPort")));
                    if (!e.Reader.IsDBNull(e.Reader.GetOrdinal("ConnectionType")))
                        lDBInfo.SQLServerProtocol = e.Reader.GetInt32(e.Reader.GetOrdinal("ConnectionType"));
                    if (!e.Reader.IsDBNull(e.Reader.GetOrdinal("AuthenticationMode")))
                        lDBInfo.SQLAuthenticationMode = e.Reader.GetInt32(e.Reader.GetOrdinal("AuthenticationMode"));
                    // DBType 0, 1 and 2 map to Access, SQLServer and MySQL; any other value
                    // becomes None.
                    switch (liDbType) {
                        case 0:
                            lDBInfo.DbType = DBInfo.DbTypeEnum.Access;
                            break;
                        case 1:
                            lDBInfo.DbType = DBInfo.DbTypeEnum.SQLServer;
                            break;
                        case 2:
                            lDBInfo.DbType = DBInfo.DbTypeEnum.MySQL;
                            break;
                        default:
                            lDBInfo.DbType = DBInfo.DbTypeEnum.None;
                            break;
                    }
                    e.SelectedDBList.Add(lDBInfo);
                }
            }
        }

        private static void _backup_LocateMySQLDump(object sender, MySQLDumpLocationEventArgs e) {
            // Silent mode cannot ask for the mysqldump location, so this handler always sets
            // Cancel.
            e.Cancel = true;
        }

        private static void _backup_Progress(object sender, ProgressEventArgs e) {
            Log(LogType.Info, null, null, e.Message);
        }

        /// <summary>
        /// Records the startup status of each service in the family's fixed list: seven services
        /// for the first family, six for the other. A service whose status cannot be read, such as
        /// one not installed, is left out of _services, so the stop and start loops never touch it.
        /// </summary>
        private static void LoadServices() {
            List<string> lsServiceNames = new List<string>();
            _services = new Dictionary<string, ServiceControllerStatus>();
            if (_appFamily == "Globodox") {
                lsServiceNames.Add("GdxServerService");
                lsServiceNames.Add("GdxEmailCaptureService");
                lsServiceNames.Add("GdxCaptureFolderService");
                lsServiceNames.Add("GdxIndexingService");
                lsServiceNames.Add("GdxLocalCaptureFolderService");
                lsServiceNames.Add("GdxSchedulerService");
                lsServiceNames.Add("GdxFolderMonitorService");
            } else {
                lsServiceNames.Add("SdxServerService");
                lsServiceNames.Add("SdxEmailCaptureService");
                lsServiceNames.Add("SdxCaptureFolderService");
                lsServiceNames.Add("SdxIndexingService");
                lsServiceNames.Add("SdxLocalCaptureFolderService");
                lsServiceNames.Add("SdxFolderMonitorService");
            }
            foreach (string lsServiceName in lsServiceNames) {
                try {
                    ServiceControllerStatus lsStatus = GetServiceStatus(lsServiceName);
                    _services.Add(lsServiceName, lsStatus);
                } catch {
                }
            }
        }

        /// <summary>
        /// Returns Running only when the service is running and Paused otherwise. Paused in
        /// _services therefore means "not running at startup", not a real paused state.
        /// </summary>
        private static ServiceControllerStatus GetServiceStatus(string pServiceName) {
            ServiceControllerStatus serviceStatus = System.ServiceProcess.ServiceControllerStatus.Paused;
            using (System.ServiceProcess.ServiceController service = new System.ServiceProcess.ServiceController() {
                ServiceName = pServiceName
            }) {
                if (service.Status == ServiceControllerStatus.Running) {
                    serviceStatus = service.Status;
                }
            }
            return serviceStatus;
        }

        #region Helper Methods

        /// <summary>
        /// Handles only assembly names starting with nlog, in any case, loading them from a fixed
        /// Common subfolder under the common program files folder. Any other name returns null, so
        /// the normal load failure stands.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
            if (args.Name.ToLower().StartsWith("nlog"))
                return Assembly.LoadFile(GetProgramFilesFolder() + @"\RENRATO\Common\nlog.dll");
            return null;
        }

        /// <summary>
        /// On 64-bit Windows this uses the 32-bit common program files folder; otherwise it uses
        /// the native one.
        /// </summary>
        private static string GetProgramFilesFolder() {
            string lsProgramFilesFolder = string.Empty;
            if (Environment.Is64BitOperatingSystem)
                lsProgramFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
            else
                lsProgramFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            return lsProgramFilesFolder;
        }

        /// <summary>
        /// Calls in this class pass no extra arguments, so args arrives as an empty array and the
        /// first branch is the one taken.
        /// </summary>
        static private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args) {
            if (args != null)
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            else
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
        }

        #endregion Helper Methods
    }
}
