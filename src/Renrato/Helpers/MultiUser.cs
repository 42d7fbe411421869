using System;
using System.IO;
using Renrato.Crypto;

namespace RENRATO.Helpers
{
    public static class MultiUser
    {
        private const string PASSWORD_KEY = "RENRATO-DB-KEY16";
        private const string PASSWORD_IV = "RENRATO8";

        // The multi-user file holds Key=Value lines named as the columns of DBList
        public static DBInfo GetMultiUserInfo(string pMultiUserFile)
        {
            DBInfo info = new DBInfo();
            foreach (string line in File.ReadAllLines(pMultiUserFile))
            {
                int separator = line.IndexOf('=');
                if (separator < 0)
                    continue;
                string value = line.Substring(separator + 1).Trim();
                switch (line.Substring(0, separator).Trim())
                {
                    case "DBType":
                        int dbType = Convert.ToInt32(value);
                        info.DbType = dbType >= 0 && dbType <= 2 ? (DBInfo.DbTypeEnum)dbType : DBInfo.DbTypeEnum.None;
                        break;
                    case "DBName":
                        info.Name = value;
                        break;
                    case "DBLocation":
                        info.Location = value;
                        break;
                    case "DBUserName":
                        info.UserName = value;
                        break;
                    case "DBPassword":
                        info.SecurePassword = value;
                        info.Password = DecryptPassword(value).Trim('\0');
                        break;
                    case "DBServerPort":
                        info.Port = Convert.ToInt32(value);
                        break;
                    case "ConnectionType":
                        info.SQLServerProtocol = Convert.ToInt32(value);
                        break;
                    case "AuthenticationMode":
                        info.SQLAuthenticationMode = Convert.ToInt32(value);
                        break;
                }
            }
            return info;
        }

        // A stored password is Base64 of the password encrypted with BlowFish (CBC)
        public static string DecryptPassword(string pSecurePassword)
        {
            BlowFish cipher = new BlowFish();
            cipher.SecretKey = PASSWORD_KEY;
            cipher.InitVector = PASSWORD_IV;
            return cipher.Decrypt(Convert.FromBase64String(pSecurePassword));
        }
    }
}
