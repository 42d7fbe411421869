/*
 * Hands the data DB reader to a selection handler and returns its picks in SelectedDBList, which
 * starts empty, never null.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using RENRATO.Helpers;

namespace backup_database
{
    public class DataDbSelectionEventArgs: EventArgs
    {
        public OdbcDataReader Reader { get; set; }
        public List<DBInfo> SelectedDBList { get; set; }

        public DataDbSelectionEventArgs(OdbcDataReader pReader)
        {
            Reader = pReader;
            SelectedDBList = new List<DBInfo>();
        }
    }
}
