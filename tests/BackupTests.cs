using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using backup_database;
using Ionic.Zip;
using Microsoft.Win32;
using RENRATO.Helpers;
using Xunit;

// The tests of one class run one after another: these share the multi-user file and the registry
public class BackupTests
{
    private static readonly string Bin = Path.GetDirectoryName(typeof(BackupTests).Assembly.Location);
    private static readonly string SystemPath = Environment.GetEnvironmentVariable("PATH");

    // the product family that Program.Main sets, as the silent backup logs it in the backup folder's name
    private static readonly Lazy<string> Family = new Lazy<string>(() => Regex.Match(RunSilent(SystemPath), @"Backup of (\S+) databases").Groups[1].Value);

    private static string MultiUserFile
    {
        get { return string.Format("{0}\\RENRATO\\{1}\\multi-user.gdx", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Family.Value); }
    }

    private static string NewFolder()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    }

    // runs the built exe as the README does, in a new working folder, and returns its log
    private static string RunSilent(string pPath, string pWorkFolder = null)
    {
        pWorkFolder = pWorkFolder ?? NewFolder();
        string log = Path.Combine(Bin, "backup_database.log");
        File.Delete(log);
        ProcessStartInfo info = new ProcessStartInfo("mono", string.Format("\"{0}\" /silent \"/backupfolder={1}/out\"", Path.Combine(Bin, "backup_database.exe"), pWorkFolder));
        info.UseShellExecute = false;
        info.WorkingDirectory = pWorkFolder;
        info.EnvironmentVariables["PATH"] = pPath;
        using (Process process = Process.Start(info))
            process.WaitForExit();
        return File.ReadAllText(log);
    }

    private static string RunSilentOnTestDb(string pPath, string pWorkFolder = null, string pMainDb = TestDb.Main)
    {
        TestDb.MainInfo(); // creates the test databases
        File.WriteAllLines(MultiUserFile, new[] { "DBType=2", "DBName=" + pMainDb, "DBLocation=127.0.0.1", "DBUserName=backup",
            "DBPassword=" + TestDb.StoredPassword("backup"), "DBServerPort=3306" });
        try
        {
            return RunSilent(pPath, pWorkFolder);
        }
        finally
        {
            File.Delete(MultiUserFile);
        }
    }

    private static string Dumps(string pFolder, string pDbName)
    {
        using (ZipFile zip = ZipFile.Read(Directory.GetFiles(pFolder, "*\\" + pDbName + "(*.zip").Single()))
            return string.Concat(zip.Entries.Select(entry =>
            {
                MemoryStream dump = new MemoryStream();
                entry.Extract(dump);
                return Encoding.UTF8.GetString(dump.ToArray());
            }));
    }

    [Fact]
    public void SilentBackupZipsTheMainAndDataDbs()
    {
        string folder = NewFolder();
        string log = RunSilentOnTestDb(TestDb.Root + "/stubs:" + SystemPath, folder);

        Assert.Contains("Backup completed", log);
        Assert.Equal(2, Directory.GetFiles(folder, "*.zip").Length);
        Assert.Contains("USE `backup_test`;", Dumps(folder, TestDb.Main));
        Assert.Contains("USE `backup_test_cache`;", Dumps(folder, TestDb.Main));
        Assert.Contains("USE `backup_test_data`;", Dumps(folder, TestDb.Data));
        Assert.Single(Directory.GetFiles(folder, "multi-user.gdx", SearchOption.AllDirectories));
    }

    [Fact]
    public void SilentBackupZipsAnAccessDataDbWithItsCache()
    {
        // <DBLocation>\<DBName> and its _cache beside it, one name each under Mono
        string mdb = TestDb.AccessFolder + "\\node-adodb.mdb", cache = TestDb.AccessFolder + "\\node-adodb_cache";
        File.Copy(Path.Combine(TestDb.Root, "tests/bin/node-adodb.mdb"), mdb, true);
        File.WriteAllText(cache, "cache");
        string folder = NewFolder();
        string log = RunSilentOnTestDb(TestDb.Root + "/stubs:" + SystemPath, folder, TestDb.AccessMain);

        Assert.Contains("Backup completed", log);
        Assert.Equal(Encoding.UTF8.GetString(File.ReadAllBytes(mdb)) + "cache", Dumps(folder, "node-adodb.mdb"));
    }

    [Fact]
    public void SilentBackupWithoutMysqldumpFails()
    {
        string log = RunSilentOnTestDb("/usr/bin:/bin");

        Assert.Contains("mysqldump.exe is required to create backup of MySQL based databases", log);
        Assert.Contains("Backup Failed", log);
    }

    [Fact]
    public void SilentBackupRefusesAMachineNotInServerMode()
    {
        string subKey = "Software\\RENRATO\\" + Family.Value;
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subKey))
            key.SetValue("InstallType", "0");
        try
        {
            string log = RunSilent(SystemPath);

            Assert.Contains(Family.Value + " is installed in the server mode", log);
            Assert.Contains("Backup Failed", log);
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(subKey);
        }
    }

    [Fact]
    public void DataDbFormListsTheDataDbsAndGivesTheCheckedOne()
    {
        DbHelper helper = new DbHelper();
        helper.OpenDBConnection(TestDb.MainInfo());
        try
        {
            using (frmDataDb form = new frmDataDb(helper.GetDBList()))
            {
                form.Show();
                ListView list = (ListView)form.Controls.Find("lvwDbList", false).Single();
                Assert.Equal(new[] { "Data DB" }, list.Items.Cast<ListViewItem>().Select(item => item.Text));

                list.Items[0].Checked = true;
                ((Button)form.Controls.Find("btnOk", false).Single()).PerformClick();

                DBInfo info = Assert.Single(form.SelectedDbList);
                Assert.Equal(new[] { TestDb.Data, "127.0.0.1", "backup", "backup" }, new[] { info.Name, info.Location, info.UserName, info.Password });
                Assert.Equal(DBInfo.DbTypeEnum.MySQL, info.DbType);
                Assert.Equal(3306, info.Port);
            }
        }
        finally
        {
            helper.CloseDBConnection();
        }
    }
}
