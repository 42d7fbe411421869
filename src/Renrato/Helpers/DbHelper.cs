using System.Data.Odbc;

namespace RENRATO.Helpers
{
    public class DbHelper
    {
        private OdbcConnection _connection;
        private OdbcDataReader _reader;

        public void OpenDBConnection(DBInfo pDbInfo)
        {
            string connectionString = string.Empty;
            if (pDbInfo.DbType == DBInfo.DbTypeEnum.Access)
                connectionString = string.Format("Driver={{Microsoft Access Driver (*.mdb)}};DBQ={0}\\{1}", pDbInfo.Location, pDbInfo.Name);
            else if (pDbInfo.DbType == DBInfo.DbTypeEnum.SQLServer && pDbInfo.SQLAuthenticationMode == 1)
                connectionString = string.Format("Driver={{SQL Server}};Server={0},{1};Database={2};Trusted_Connection=Yes", pDbInfo.Location, pDbInfo.Port, pDbInfo.Name);
            else if (pDbInfo.DbType == DBInfo.DbTypeEnum.SQLServer)
                connectionString = string.Format("Driver={{SQL Server}};Server={0},{1};Database={2};Uid={3};Pwd={4}", pDbInfo.Location, pDbInfo.Port, pDbInfo.Name, pDbInfo.UserName, pDbInfo.Password);
            else if (pDbInfo.DbType == DBInfo.DbTypeEnum.MySQL)
                connectionString = string.Format("Driver={{MySQL ODBC 5.3 Unicode Driver}};Server={0};Port={1};Database={2};Uid={3};Pwd={4}", pDbInfo.Location, pDbInfo.Port, pDbInfo.Name, pDbInfo.UserName, pDbInfo.Password);

            _connection = new OdbcConnection(connectionString);
            _connection.Open();
        }

        public OdbcDataReader GetDBList()
        {
            OdbcCommand command = new OdbcCommand("SELECT * FROM DBList", _connection);
            _reader = command.ExecuteReader();
            return _reader;
        }

        public void CloseDBConnection()
        {
            if (_reader != null)
                _reader.Close();
            if (_connection != null)
                _connection.Close();
        }
    }
}
