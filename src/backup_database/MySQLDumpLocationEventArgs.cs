/*
 * Lets a handler supply a mysqldump.exe path or set Cancel; defaults are not cancelled and an
 * empty path.
 */
using System;

namespace backup_database
{
    public class MySQLDumpLocationEventArgs : EventArgs
    {
        public MySQLDumpLocationEventArgs()
        {
            Cancel = false;
            MySQLDumpPath = string.Empty;
        }

        public bool Cancel { get; set; }

        public string MySQLDumpPath { get; set; }
    }
}
