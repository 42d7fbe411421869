using System;
using System.Data.Odbc;
using System.IO;
using Renrato.Crypto;
using RENRATO.Helpers;

// The test databases on the MariaDB that .ci/run starts, with the login it creates
static class TestDb
{
    public const string Main = "backup_test", Data = "backup_test_data", One = "backup_test_one", AccessMain = "backup_test_access";
    // the DBLocation of the Access Data DB in AccessMain's DBList
    public static readonly string AccessFolder = Path.Combine(Path.GetTempPath(), AccessMain);
    public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(TestDb).Assembly.Location), "../../../.."));
    private static readonly Lazy<bool> _created = new Lazy<bool>(Create);

    public static DBInfo MainInfo(string pPassword = "backup")
    {
        _ = _created.Value;
        return new DBInfo { DbType = DBInfo.DbTypeEnum.MySQL, Name = Main, Location = "127.0.0.1", Port = 3306, UserName = "backup", Password = pPassword };
    }

    // a stored password as the product keeps it: Base64 of BlowFish (CBC) with MultiUser's key and IV
    public static string StoredPassword(string pPassword)
    {
        BlowFish cipher = new BlowFish { SecretKey = "RENRATO-DB-KEY16", InitVector = "RENRATO8" };
        return Convert.ToBase64String(cipher.Encrypt(pPassword));
    }

    private static bool Create()
    {
        using (OdbcConnection connection = new OdbcConnection("Driver={MySQL ODBC 5.3 Unicode Driver};Server=127.0.0.1;Port=3306;Uid=backup;Pwd=backup"))
        {
            connection.Open();
            foreach (string db in new[] { Main, Main + "_cache", Data, AccessMain, AccessMain + "_cache" })
            {
                Execute(connection, "DROP DATABASE IF EXISTS " + db);
                Execute(connection, "CREATE DATABASE " + db);
            }
            string dbList = File.ReadAllText(Path.Combine(Root, "src/Renrato/Helpers/DBList.sql"));
            Execute(connection, "USE " + Main);
            Execute(connection, dbList);
            string insert = "INSERT INTO DBList VALUES (?, 2, ?, '127.0.0.1', ?, ?, 'backup', ?, '3306', ?, ?)";
            Execute(connection, insert, 1, One, "Main DB", DBNull.Value, StoredPassword("backup"), DBNull.Value, DBNull.Value);
            Execute(connection, insert, 2, Data, "Data DB", "Invoices", StoredPassword("backup"), 0, 0);
            Execute(connection, "USE " + AccessMain);
            Execute(connection, dbList);
            Execute(connection, "INSERT INTO DBList (DBListID, DBType, DBName, DBLocation, DisplayName) VALUES (2, 0, 'node-adodb.mdb', ?, 'Access DB')", AccessFolder);
        }
        return true;
    }

    private static void Execute(OdbcConnection pConnection, string pSql, params object[] pValues)
    {
        using (OdbcCommand command = new OdbcCommand(pSql, pConnection))
        {
            foreach (object value in pValues)
                command.Parameters.AddWithValue("?", value);
            command.ExecuteNonQuery();
        }
    }
}
