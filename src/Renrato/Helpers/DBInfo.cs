namespace RENRATO.Helpers
{
    public class DBInfo
    {
        public enum DbTypeEnum
        {
            Access,
            SQLServer,
            MySQL,
            None
        }

        public string Name { get; set; }
        public string Location { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string SecurePassword { get; set; }
        public int Port { get; set; }
        public int SQLServerProtocol { get; set; }
        public int SQLAuthenticationMode { get; set; }
        public DbTypeEnum DbType { get; set; }
    }
}
