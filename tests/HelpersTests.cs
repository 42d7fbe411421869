using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using RENRATO.Helpers;
using Xunit;

public class HelpersTests
{
    [Fact]
    public void MultiUserFileGivesTheMainDbWithItsDecryptedPassword()
    {
        string file = Path.GetTempFileName();
        string stored = TestDb.StoredPassword("s3cret");
        File.WriteAllLines(file, new[] { "DBType=2", "DBName=main", "DBLocation=db.local", "DBUserName=admin",
            "DBPassword=" + stored, "DBServerPort=3307", "ConnectionType=1", "AuthenticationMode=0" });

        DBInfo info = MultiUser.GetMultiUserInfo(file);

        Assert.Equal(DBInfo.DbTypeEnum.MySQL, info.DbType);
        Assert.Equal(new[] { "main", "db.local", "admin", stored, "s3cret" }, new[] { info.Name, info.Location, info.UserName, info.SecurePassword, info.Password });
        Assert.Equal(new[] { 3307, 1, 0 }, new[] { info.Port, info.SQLServerProtocol, info.SQLAuthenticationMode });
    }

    [Fact]
    public void DbListReturnsEveryRowWithItsColumns()
    {
        DbHelper helper = new DbHelper();
        List<string> rows = new List<string>();
        try
        {
            helper.OpenDBConnection(TestDb.MainInfo());
            OdbcDataReader reader = helper.GetDBList();
            while (reader.Read())
                rows.Add(string.Join("|", reader.GetInt32(reader.GetOrdinal("DBListID")), reader.GetString(reader.GetOrdinal("DBName")),
                    reader.GetString(reader.GetOrdinal("DisplayName")), reader.IsDBNull(reader.GetOrdinal("Description")),
                    MultiUser.DecryptPassword(reader.GetString(reader.GetOrdinal("DBPassword"))).Trim('\0'), reader.GetString(reader.GetOrdinal("DBServerPort"))));
        }
        finally
        {
            helper.CloseDBConnection();
        }
        Assert.Equal(new[] { "1|backup_test_one|Main DB|True|backup|3306", "2|backup_test_data|Data DB|False|backup|3306" }, rows);
    }

    [Fact]
    public void WrongPasswordThrowsAndCloseAfterItDoesNot()
    {
        DbHelper helper = new DbHelper();
        Assert.Throws<OdbcException>(() => helper.OpenDBConnection(TestDb.MainInfo("wrong")));
        helper.CloseDBConnection();
    }
}
