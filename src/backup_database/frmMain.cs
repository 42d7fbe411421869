/*
 * Interactive front end for the same backup flow as silent mode, writing its log into a scrolling
 * text box. The Backup button creates a dated folder on the desktop, stops the services recorded
 * as Running in Program._services, runs Backup, and restarts them in a finally block. Unlike
 * silent mode, the user picks data DBs through frmDataDb and can locate mysqldump.exe, and the
 * backup folder is opened through the shell on success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using RENRATO.Helpers;

namespace backup_database {
    public partial class frmMain : Form {

        private string _backupFolder;
        /// <summary>
        /// Holds Environment.NewLine, used to separate entries in the status box.
        /// </summary>
        private string nL;
        private Backup _backup;

        public frmMain() {
            InitializeComponent();
            this.Text = Program._appName;
            Icon = backup_database.Properties.Resources.backup_database;
            nL = Environment.NewLine;
            // Subscribed for the form's lifetime, so service events during any backup are appended
            // to the status box.
            AppHelper.ServiceStatusUpdate += AppHelper_ServiceStatusUpdate;
        }

        private void AppHelper_ServiceStatusUpdate(object sender, ServiceStatusEventArgs e) {
            switch (e.Status) {
                case ServiceStatusEventArgs.ServiceStatus.Starting: {
                        Log(string.Format("{0}Starting {1}...", nL, e.ServiceName));
                        break;
                    }
                case ServiceStatusEventArgs.ServiceStatus.Stopping: {
                        Log(string.Format("{0}Stopping {1}...", nL, e.ServiceName));
                        break;
                    }
                case ServiceStatusEventArgs.ServiceStatus.Success: {
                        Log("Success");
                        break;
                    }
                case ServiceStatusEventArgs.ServiceStatus.Failed: {
                        Log("Failed");
                        break;
                    }
            }
        }

        /// <summary>
        /// The backup runs synchronously inside this click handler. Log refreshes the text box
        /// after each append so progress shows while the UI thread is busy.
        /// </summary>
        private void btnBackup_Click(object sender, EventArgs e) {
            string lsStatus = string.Empty;
            List<string> lsServices = new List<string>(Program._services.Keys);
            try {
                _backupFolder = string.Format(@"{0}\Backup of {1} databases as on {2}", Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                    Program._appFamily, DateTime.Now.ToString("dd MMM yyyy"));
                // The folder name includes the day in dd MMM yyyy form, so a second backup on the
                // same day writes into the same folder.
                Log("Backup destination folder '{0}'{1}", _backupFolder, nL);
                if (!Directory.Exists(_backupFolder))
                    Directory.CreateDirectory(_backupFolder);
                _backup = new Backup();
                _backup.Progress += _backup_Progress;
                _backup.LocateMySQLDump += _backup_LocateMySQLDump;
                _backup.SelectDataDbs += _backup_SelectDataDbs;
                Log(string.Format("{0}Stopping {1} services...", nL, Program._appFamily));
                for (int i = 0; i < lsServices.Count; i++) {
                    string lsService = lsServices[i];
                    // Only services recorded as Running are stopped and marked Stopped, which is
                    // the state the finally block looks for.
                    if (Program._services[lsService] != System.ServiceProcess.ServiceControllerStatus.Paused &&
                        Program._services[lsService] == System.ServiceProcess.ServiceControllerStatus.Running) {
                        AppHelper.StopService(lsService, 180);
                        Program._services[lsService] = System.ServiceProcess.ServiceControllerStatus.Stopped;
                    }
                }
                _backup.StartBackup(_backupFolder);
                lsStatus = "Backup completed" + nL;
                // Opening the folder sits inside the try, so a failure here is reported as a
                // failed backup even after StartBackup has returned.
                Process.Start(_backupFolder);
            } catch (Exception ex) {
                Log("ERROR:" + nL);
                Log(ex.Message + nL);
                Log("Stack Trace:" + nL);
                Log(ex.StackTrace + nL);
                Log(nL);
                lsStatus = "Backup Failed" + nL;
            } finally {
                Log(string.Format("{0}Starting {1} services...", nL, Program._appFamily));
                for (int i = 0; i < lsServices.Count; i++) {
                    string lsService = lsServices[i];
                    if (Program._services[lsService] != System.ServiceProcess.ServiceControllerStatus.Paused &&
                        Program._services[lsService] == System.ServiceProcess.ServiceControllerStatus.Stopped) {
                        AppHelper.StartService(lsService, 180);
                        // The status is set back to Running so that a second click in the same
                        // session stops these services again.
                        Program._services[lsService] = System.ServiceProcess.ServiceControllerStatus.Running;
                    }
                }
            }
            // The outcome is written after the restart messages so it appears last in the box.
            Log(lsStatus);
        }

        /// <summary>
        /// Shows frmDataDb over the reader. On Cancel, SelectedDBList is left as Backup supplied
        /// it; otherwise it is replaced by the dialog's selection.
        /// </summary>
        private void _backup_SelectDataDbs(object sender, DataDbSelectionEventArgs e) {
            Log(string.Format("{0}Displaying list of Data DBs available...", nL));
            frmDataDb frmDb = new frmDataDb(e.Reader);
            DialogResult lrDialogResult = frmDb.ShowDialog(this);
            if (lrDialogResult == System.Windows.Forms.DialogResult.Cancel) {
                Log(string.Format("{0}No Data DBs selected to be backed up", nL));
            } else
                e.SelectedDBList = frmDb.SelectedDbList;
            frmDb.Dispose();
        }

        /// <summary>
        /// Asks the user for mysqldump.exe. Cancelling the file dialog sets Cancel; otherwise the
        /// chosen existing file is returned in MySQLDumpPath with Cancel cleared.
        /// </summary>
        private void _backup_LocateMySQLDump(object sender, MySQLDumpLocationEventArgs e) {
            MessageBox.Show(this, string.Format("MySQL dump file named 'mysqldump.exe' is required to create backup of MySQL based databases.{0}{1}", nL, nL) +
                "Please specify the location of the 'mysqldump.exe' file. It is usually located in the folder in which MySQL is installed.", Program._appName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            OpenFileDialog ofd = new OpenFileDialog() {
                Filter = "MySQL Dump (mysqldump.exe)|mysqldump.exe",
                CheckFileExists = true,
                Multiselect = false,
                ShowHelp = false,
                ShowReadOnly = false
            };
            if (ofd.ShowDialog(this) == DialogResult.Cancel)
                e.Cancel = true;
            else {
                e.MySQLDumpPath = ofd.FileName;
                e.Cancel = false;
            }
            ofd.Dispose();
        }

        private void _backup_Progress(object sender, ProgressEventArgs e) {
            Log(string.Format("{0}{1}", nL, e.Message));
        }

        /// <summary>
        /// Formats only when arguments are given, so plain text containing braces is appended
        /// unchanged. Each call rewrites the whole Text; Refresh then repaints, and moving the
        /// caret to the end scrolls to the newest line.
        /// </summary>
        private void Log(string pText, params object[] args) {
            if (args == null || args.Length == 0)
                txbStatus.Text += pText;
            else
                txbStatus.Text += string.Format(pText, args);
            txbStatus.Refresh();
            txbStatus.SelectionStart = txbStatus.Text.Length;
            txbStatus.ScrollToCaret();
        }

        private void frmMain_Load(object sender, EventArgs e) {
            // When the family matches the first name case-insensitively, the wording uses plural
            // DBs; otherwise it uses the singular.
            if (string.Compare(Program._appFamily, "globodox", true) == 0) {
                lblInfo.Text = string.Format("Click the backup button below to create a backup of your {0} DBs", Program._appFamily);
                lblWarning.Text = string.Format("Note: This utility will only backup the {0} DBs and not the documents added to {0}", Program._appFamily);
            } else {
                lblInfo.Text = string.Format("Click the backup button below to create a backup of your {0} DB", Program._appFamily);
                lblWarning.Text = string.Format("Note: This utility will only backup the {0} DB and not the documents added to {0}", Program._appFamily);
            }
        }
    }
}
