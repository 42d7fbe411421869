/*
 * Backs up the main database named in the multi-user file and any data databases the user picks,
 * saving each as a timestamped zip in the chosen folder. StartBackup checks the registry for a
 * server install, reads the main DB details, backs it up by type, then lists data DBs from the
 * main DB and raises SelectDataDbs so a handler can choose some. Each database is zipped with its
 * companion "_cache" database. Progress text leaves through the Progress event, and a missing
 * mysqldump.exe is resolved once through LocateMySQLDump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.Odbc;
using RENRATO.Helpers;
using Ionic.Zip;
using System.IO;
using System.Data.SqlClient;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;

namespace backup_database
{
    public class Backup
    {


        /// <summary>
        /// Fixed in the constructor; read for the main DB details and copied into the backup folder
        /// on every run.
        /// </summary>
        private string _multiUserFile;
        private string _backupFolder;
        /// <summary>
        /// Scratch folder for MySQL dump files before zipping; StartBackup sets it to C:\Temp, the
        /// same path BackupSqlDb writes into its .bak names.
        /// </summary>
        private string _tempBackupFolder;
        /// <summary>
        /// Starts as a bare file name, so Process.Start searches the PATH; once the user supplies a
        /// location it keeps that path for the rest of this instance's life.
        /// </summary>
        private string _mySqlDumpExe = "mysqldump.exe";

        public event EventHandler<ProgressEventArgs> Progress;
        public event EventHandler<MySQLDumpLocationEventArgs> LocateMySQLDump;
        public event EventHandler<DataDbSelectionEventArgs> SelectDataDbs;

        /// <summary>
        /// One instance reused by LogProgress for every message, so a handler must copy Message if
        /// it needs the text after the next message is raised.
        /// </summary>
        private ProgressEventArgs _progressEventArgs;


        public Backup()
        {
            // Built under the machine-wide CommonApplicationData folder, so every user on the
            // machine backs up the same configuration.
            _multiUserFile = string.Format("{0}\\RENRATO\\{1}\\multi-user.gdx", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),  Program._appFamily);
            _progressEventArgs = new ProgressEventArgs();
        }

        /// <summary>
        /// Runs the whole backup on the calling thread; an exception from any step ends the run, so
        /// a failed main DB backup means no data DBs are processed.
        /// </summary>
        public void StartBackup(string pBackupFolder)
        {
            // Called first so a non-server install throws before any folder is created or file
            // copied.
            IsServerInstall();
            _backupFolder = pBackupFolder;
            _tempBackupFolder = "C:\\Temp";
            
            if (!Directory.Exists(_tempBackupFolder))
                Directory.CreateDirectory(_tempBackupFolder);

            LogProgress("Reading multi-user file...");
            DBInfo  dbInfo = MultiUser.GetMultiUserInfo(_multiUserFile);

            LogProgress(string.Format("Main DB Type: {0}", dbInfo.DbType));
            LogProgress(string.Format("Main DB Name: {0}", dbInfo.Name));
            LogProgress(string.Format("Main DB Location: {0}", dbInfo.Location));

            BackupDB(dbInfo);

            // Comes after the main DB because the data DB list is read from the main DB through
            // the same DBInfo.
            BackupDataDbs(dbInfo, _backupFolder);
        }
        
        private void BackupDB(DBInfo pDbInfo)
        {
            // Copied with overwrite, so repeated backups into one folder keep only the latest
            // multi-user file.
            File.Copy(_multiUserFile, Path.Combine(_backupFolder, "multi-user.gdx"), true);

            // A DbType of None falls through every branch, leaving only the multi-user file saved
            // for the main DB.
            if (pDbInfo.DbType == DBInfo.DbTypeEnum.Access)
            {
                BackupAccessDb(pDbInfo, _backupFolder);
            }   
            else
            {
                if (pDbInfo.DbType == DBInfo.DbTypeEnum.SQLServer)
                    BackupSqlDb(pDbInfo, _backupFolder);
                else if (pDbInfo.DbType == DBInfo.DbTypeEnum.MySQL)
                    BackupMySqlDb(pDbInfo, _backupFolder);
            }

        }

        /// <summary>
        /// Waits ten seconds, proves no other session holds the .mdb by opening it with
        /// Exclusive=1, then zips the main file and its cache file side by side.
        /// </summary>
        private void BackupAccessDb(DBInfo pDbInfo, string pBackupFolder)
        {
            string mainDbFile = pDbInfo.Location + "\\" + pDbInfo.Name;
            string connectionString = string.Format("Provider=MSDASQL.1;DBQ={0};Exclusive=1;Driver={{Microsoft Access Driver (*.mdb)}}", mainDbFile);
            // This timestamp has spaces around the dashes and keeps the full Name with its
            // extension, e.g. Main.mdb(dd - MMM - yyyy HH.mm.ss).zip.
            string backupFile = string.Format("{0}\\{1}({2}).zip", pBackupFolder, pDbInfo.Name, DateTime.Now.ToString("dd - MMM - yyyy HH.mm.ss"));
            OdbcConnection connection = new OdbcConnection(connectionString);
            try
            {
                LogProgress("Waiting for connections to the database to be closed...");
                // A fixed pause, not a poll: a client still connected after ten seconds makes the
                // exclusive check below fail.
                Thread.Sleep(10000);
                LogProgress("Done");

                LogProgress("Checking for exclusive connection to the database...");
                // With Exclusive=1 the open fails while any other process has the file open;
                // closing at once frees the file again for zipping.
                connection.Open();
                connection.Close();
                LogProgress("Success");

            }
            catch
            {
                // Any failure here, including a missing driver or file, is reported as the
                // database being in use, and the new exception replaces the original error.
                LogProgress("FAILED");
                StringBuilder text = new StringBuilder();
                text.AppendLine("Could not close the database. It is probably in use.");
                text.AppendFormat("Please make sure {0} is not running on any of the machines", Program._appFamily);
                throw new Exception(text.ToString());
            }

            LogProgress(string.Format("Creating backup of {0}...", pDbInfo.Name));


            // Main name minus its extension plus _cache, with no extension added, e.g. Main.mdb
            // gives Main_cache in the same folder.
            string cacheDbFile = pDbInfo.Location + "\\" + Path.GetFileNameWithoutExtension(pDbInfo.Name) + "_cache";

            using (ZipFile zip = new ZipFile())
            {
                // An empty directory path puts both files at the zip root.
                zip.AddItem(mainDbFile, string.Empty);
                zip.AddItem(cacheDbFile, string.Empty);
                zip.Save(backupFile);
            }

            LogProgress("Success");
        }

        /// <summary>
        /// Runs BACKUP DATABASE for the database and then its _cache twin into .bak files under
        /// C:\Temp, and zips both into one archive; each .bak must be visible from this machine for
        /// the zipping to happen.
        /// </summary>
        private void BackupSqlDb(DBInfo pDbInfo, string pBackupFolder)
        {
            string connectionString = string.Empty;

            // Mode 1 uses Windows integrated security; every other value logs in with the stored
            // user name and password.
            if (pDbInfo.SQLAuthenticationMode == 1)
                connectionString = string.Format("Persist Security Info=False;Integrated Security=SSPI;Network Library=dbmssocn;Initial Catalog=Master; Data Source={0},{1};Connection Timeout=600;", pDbInfo.Location, pDbInfo.Port);
            else
                connectionString = string.Format("Persist Security Info=False;Network Library=dbmssocn;User ID={0};Password={1};Initial Catalog=Master; Data Source={2},{3};Connection Timeout=600;", pDbInfo.UserName, pDbInfo.Password, pDbInfo.Location, pDbInfo.Port);

            // The zip name drops the extension from Name while the .bak names below keep it, e.g.
            // Name Main.dat gives Main(<timestamp>).zip.
            string backupFile = string.Format("{0}\\{1}({2}).zip", pBackupFolder, Path.GetFileNameWithoutExtension(pDbInfo.Name), DateTime.Now.ToString("dd-MMM-yyyy HH.mm.ss"));

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                try
                {
                    LogProgress("Connecting to SQL Server...");
                    // Master is the initial catalog because BACKUP DATABASE names its target
                    // itself; Connection Timeout=600 allows up to ten minutes to connect.
                    conn.Open();
                    LogProgress("SUCCESS");

                    using (SqlCommand command = conn.CreateCommand())
                    {
                        LogProgress(string.Format("Creating backup of {0}...", pDbInfo.Name));

                        // The path travels to the server as text, so C:\Temp is resolved on the
                        // SQL Server machine, not necessarily this one.
                        string localBackupFile = string.Format("C:\\Temp\\{0}({1}).bak", pDbInfo.Name, DateTime.Now.ToString("dd-MMM-yyyy HH.mm.ss"));
                        // Both the database name and the disk path are bound as parameters, which
                        // BACKUP DATABASE accepts as variables.
                        string sqlBackupCmd = "BACKUP DATABASE @dbName TO DISK=@diskFile";
                        command.CommandText = sqlBackupCmd;
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@dbName", pDbInfo.Name);
                        command.Parameters.AddWithValue("@diskFile", localBackupFile);
                        // Zero removes the command timeout, so a large backup can run as long as
                        // it needs.
                        command.CommandTimeout = 0;
                        command.ExecuteNonQuery();

                        LogProgress("Success");

                        if (File.Exists(localBackupFile))
                        {
                            LogProgress("Zipping backup file to Desktop...");
                            using (ZipFile zip = new ZipFile())
                            {
                                zip.AddItem(localBackupFile, string.Empty);
                                zip.Save(backupFile);
                            }
                            LogProgress("SUCCESS");
                            // The .bak is deleted only after the zip is saved; DeleteFile ignores
                            // any failure.
                            DeleteFile(localBackupFile);
                        }
                        else
                            throw new Exception(string.Format("Could not find the backup file {0} on this machine: SQL Server writes it on its own machine", localBackupFile));


                        LogProgress(string.Format("Creating backup of {0}_cache...", pDbInfo.Name));

                        // A fresh timestamp is taken, so this name can differ from the main .bak
                        // by the seconds the first backup took.
                        localBackupFile = string.Format("C:\\Temp\\{0}_cache({1}).bak", pDbInfo.Name, DateTime.Now.ToString("dd-MMM-yyyy HH.mm.ss"));
                        sqlBackupCmd = "BACKUP DATABASE @dbName TO DISK=@diskFile";
                        command.CommandText = sqlBackupCmd;
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@dbName", pDbInfo.Name + "_cache");
                        command.Parameters.AddWithValue("@diskFile", localBackupFile);
                        command.CommandTimeout = 0;
                        command.ExecuteNonQuery();

                        LogProgress("Success");

                        // Unlike the main database, a missing cache .bak is skipped without an
                        // error.
                        if (File.Exists(localBackupFile))
                        {
                            LogProgress("Zipping backup file to Desktop...");
                            // The constructor given a path opens the archive saved just above, so
                            // the cache .bak lands beside the main one instead of replacing it.
                            using (ZipFile zip = new ZipFile(backupFile))
                            {
                                zip.AddItem(localBackupFile, string.Empty);
                                zip.Save(backupFile);
                            }
                            LogProgress("Success");
                            DeleteFile(localBackupFile);
                        }

                    }

                }
                finally
                {
                    // Closes the connection whether the backups succeeded or threw; disposal at
                    // the end of the using block follows.
                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                }
            }
        }

        /// <summary>
        /// Runs mysqldump twice, for the database and then its _cache twin, each into a .sql file
        /// in the temp folder, and zips both into one archive. Dump and zip failures are logged
        /// rather than thrown.
        /// </summary>
        private void BackupMySqlDb(DBInfo pDbInfo, string pBackupFolder)
        {
            // User, password and host are quoted for the Windows command line; the port is an int
            // so it needs no quoting, and --password= passes the value in the same token.
            string credentials = string.Format(" --user {0} --password={1} --host={2} --port={3} ", QuoteArgument(pDbInfo.UserName), QuoteArgument(pDbInfo.Password), QuoteArgument(pDbInfo.Location), pDbInfo.Port);
            string backupFile = string.Format("{0}\\{1}({2}).zip", pBackupFolder, pDbInfo.Name, DateTime.Now.ToString("dd-MMM-yyyy HH.mm.ss"));

            // UseShellExecute must be false for output redirection; no console window is shown.
            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                FileName = _mySqlDumpExe
            };

            string localBackupFile = string.Format("{0}\\{1}({2}).sql", _tempBackupFolder, pDbInfo.Name, DateTime.Now.ToString("dd-MMM-yyyy-HH.mm.ss"));
            string arguments = credentials;
            arguments += string.Format(" --result-file {0} ", QuoteArgument(localBackupFile));
            // --databases makes the dump carry CREATE DATABASE and USE statements for the named
            // database.
            arguments += string.Format(" --databases {0} ", QuoteArgument(pDbInfo.Name));
            processStartInfo.Arguments = arguments;

            LogProgress(string.Format("Creating backup of {0}...", pDbInfo.Name));
            var process = StartMySqlDump(processStartInfo);
            // Both streams are read to the end before the wait; stdout holds no dump because
            // --result-file sends it to the file.
            string stdout = process.StandardOutput.ReadToEnd();
            string stderr = process.StandardError.ReadToEnd();

            process.WaitForExit(30000);
            // A nonzero exit only logs stderr; the code still goes on to zip whatever file exists.
            if (process.ExitCode == 0)
            {
                LogProgress("SUCCESS");
            }
            else
            {
                LogProgress("Failed");
                LogProgress(string.Format("Error Code: {0}", process.ExitCode));
                LogProgress("Error Details:");
                LogProgress(stderr);
            }
            process.Dispose();

            // A failed dump may leave no file or a partial one; an existing file is zipped either
            // way.
            if (File.Exists(localBackupFile))
            {
                LogProgress("Zipping backup file...");
                try
                {
                    using (ZipFile zip = new ZipFile())
                    {
                        zip.AddItem(localBackupFile, string.Empty);
                        zip.Save(backupFile);
                    }

                    DeleteFile(localBackupFile);
                    LogProgress("Success");
                }
                catch (Exception ex)
                {
                    // Zip errors are logged and swallowed, so the cache dump still runs and the
                    // temp .sql stays on disk.
                    LogProgress("FAILED");
                    LogProgress("ERROR:");
                    LogProgress(ex.Message);
                    LogProgress(ex.StackTrace);
                }
            }


            localBackupFile = string.Format("{0}\\{1}_cache({2}).sql", _tempBackupFolder, pDbInfo.Name, DateTime.Now.ToString("dd-MMM-yyyy-HH.mm.ss"));
            arguments = credentials;
            arguments += string.Format(" --result-file {0} ", QuoteArgument(localBackupFile));
            arguments += string.Format(" --databases {0} ", QuoteArgument(pDbInfo.Name + "_cache"));
            processStartInfo.Arguments = arguments;

            LogProgress(string.Format("Creating backup of {0}_cache...", pDbInfo.Name));
            process = StartMySqlDump(processStartInfo);
            stdout = process.StandardOutput.ReadToEnd();
            stderr = process.StandardError.ReadToEnd();
            process.WaitForExit(30000);

            if (process.ExitCode == 0)
            {
                LogProgress("SUCCESS");
            }
            else
            {
                LogProgress("Failed");
                LogProgress(string.Format("Error Code: {0}", process.ExitCode));
                LogProgress("Error Details:");
                LogProgress(stderr);
            }
            process.Dispose();

            if (File.Exists(localBackupFile))
            {
                LogProgress("Zipping backup file...");
                try
                {
                    // Opens the zip made for the main dump so the cache dump is added to it.
                    using (ZipFile zip = new ZipFile(backupFile))
                    {
                        zip.AddItem(localBackupFile, string.Empty);
                        zip.Save(backupFile);
                    }

                    DeleteFile(localBackupFile);
                    LogProgress("Success");
                }
                catch (Exception ex)
                {
                    LogProgress("FAILED");
                    LogProgress("ERROR:");
                    LogProgress(ex.Message);
                    LogProgress(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Tries the current executable name first; Process.Start throws Win32Exception when the
        /// file cannot be found, and the LocateMySQLDump handler is then asked for a path and the
        /// start retried once. The path is kept in _mySqlDumpExe, so the cache dump and later data
        /// DBs start straight from it.
        /// </summary>
        private Process StartMySqlDump(ProcessStartInfo pStartInfo)
        {
            try
            {
                return Process.Start(pStartInfo);
            }
            catch (Win32Exception)
            {
                MySQLDumpLocationEventArgs args = new MySQLDumpLocationEventArgs();
                if (LocateMySQLDump != null)
                    LocateMySQLDump(null, args);
                // Cancel aborts the whole backup with an exception; a failure on the retried path
                // propagates unchanged.
                if (args.Cancel)
                    throw new Exception("mysqldump.exe is required to create backup of MySQL based databases");

                _mySqlDumpExe = args.MySQLDumpPath;
                pStartInfo.FileName = _mySqlDumpExe;
                return Process.Start(pStartInfo);
            }
        }

        /// <summary>
        /// Wraps a value in double quotes under the Windows argument-parsing rules, where
        /// backslashes only matter just before a quote; null becomes an empty quoted argument.
        /// </summary>
        private static string QuoteArgument(string pValue)
        {
            if (pValue == null)
                return "\"\"";

            // Each quote gets its preceding backslashes doubled plus one escaping backslash, e.g.
            // say "hi" becomes say \"hi\", and a\"b becomes a\\\"b.
            string escaped = Regex.Replace(pValue, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they don't escape the closing quote, e.g.
            // C:\dump\ becomes C:\dump\\ and parses back to C:\dump\.
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Lists the data DBs stored in the main DB and lets the SelectDataDbs handler choose; with
        /// no handler attached the selection stays empty and nothing is backed up.
        /// </summary>
        private void BackupDataDbs(DBInfo pDbInfo, string pBackupFolder)
        {
            DbHelper helper = new DbHelper();
            OdbcDataReader reader = null;

            try
            {
                LogProgress("Fetching list of Data DBs...");
                LogProgress("Connecting to Main DB...");

                // The connection stays open through the handler and every selected backup, and
                // finally closes it even when one of them throws.
                helper.OpenDBConnection(pDbInfo);
                reader = helper.GetDBList();

                if (reader.HasRows)
                {
                    // The handler reads rows straight from this forward-only reader, so it can
                    // walk the list only once.
                    DataDbSelectionEventArgs args = new DataDbSelectionEventArgs(reader);

                    if (SelectDataDbs != null)
                        SelectDataDbs(null, args);

                    List<DBInfo> selectedDbList = args.SelectedDBList;

                    LogProgress(string.Format("Number of Data DBs selected to be backed up...{0}", selectedDbList.Count));
                    if (selectedDbList.Count > 0)
                    {
                        foreach (DBInfo info in selectedDbList)
                        {
                            LogProgress(string.Format("Processing Data DB...{0}", info.Name));
                            // Same dispatch as BackupDB: a None type is skipped with only the
                            // Processing message logged.
                            if (info.DbType == DBInfo.DbTypeEnum.Access)
                            {
                                BackupAccessDb(info, pBackupFolder);
                            }
                            else
                            {
                                if (info.DbType == DBInfo.DbTypeEnum.SQLServer)
                                    BackupSqlDb(info, pBackupFolder);
                                else if (info.DbType == DBInfo.DbTypeEnum.MySQL)
                                    BackupMySqlDb(info, pBackupFolder);
                            }
                        }
                    }
                }
                else
                {
                    LogProgress("No Data DBs found");
                }
            }
            finally
            {
                helper.CloseDBConnection();
            }
        }

        

        /// <summary>
        /// Throws unless the InstallType value under the product's HKLM key is the string "1"; a
        /// missing key lets the check pass, while a present key without that value counts as not a
        /// server.
        /// </summary>
        private void IsServerInstall()
        {
            bool isServer = true;

            string subKey = "Software\\RENRATO\\" + Program._appFamily;
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKey, false);
            
            if (key != null)
            {
                string installType = (string)key.GetValue("InstallType");
                if (installType != "1")
                    isServer = false;

                key.Close();
            }

            if (!isServer)
            {
                throw new Exception(string.Format("This utility can only be run on a machine on which {0} is installed in the server mode", Program._appFamily));
            }
        }
   
        private void LogProgress(string pText)
        {
            // The sender is always null and the same args object carries every message.
            _progressEventArgs.Message = pText;
            if (Progress != null)
                Progress(null, _progressEventArgs);
        }

        /// <summary>
        /// Best-effort delete: any exception is swallowed and the file stays.
        /// </summary>
        private void DeleteFile(string pFile)
        {
            try
            {
                if (File.Exists(pFile))
                    File.Delete(pFile);
            }
            catch
            {
            }
        }
        
    }
}
