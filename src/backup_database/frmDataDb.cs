/*
 * Dialog that fills a checkbox list from the data DB rows of an ODBC reader when it loads and, on
 * OK, collects the DBInfo of every checked row into SelectedDbList. Each list item keeps its
 * DBInfo in Tag, so the OK handler never rereads the reader. SelectedDbList is null until the form
 * has loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Data.Odbc;
using RENRATO.Helpers;

namespace backup_database
{
    public partial class frmDataDb : Form
    {
        /// <summary>
        /// Owned by the caller; Load reads it to the end, so it can feed the list only once.
        /// </summary>
        private OdbcDataReader _reader;
        private List<DBInfo> _selectedDbList;

        public frmDataDb(OdbcDataReader reader)
        {
            InitializeComponent();

            this.Text = string.Format("{0} - Data DB List", Program._appFamily);
            this.Icon = backup_database.Properties.Resources.backup_database;

            _reader = reader;
        }

        public List<DBInfo> SelectedDbList
        {
            get { return _selectedDbList; }
            set { _selectedDbList = value; }
        }
        

        private void frmDataDb_Load(object sender, EventArgs e)
        {
            // Recreated on every load, so Cancel leaves an empty list rather than null.
            _selectedDbList = new List<DBInfo>();

            if (_reader.HasRows)
            {
                while (_reader.Read())
                {
                    int DBListID = _reader.GetInt32(_reader.GetOrdinal("DBListID"));

                    // Rows with DBListID 1 are never offered for selection.
                    if (DBListID == 1)
                        continue;

                    int DBType = _reader.GetInt32(_reader.GetOrdinal("DBType"));

                    DBInfo info = new DBInfo();
                    info.Name = _reader.GetString(_reader.GetOrdinal("DBName"));
                    info.Location = _reader.GetString(_reader.GetOrdinal("DBLocation"));

                    if (!_reader.IsDBNull(_reader.GetOrdinal("DBUserName")))
                        info.UserName = _reader.GetString(_reader.GetOrdinal("DBUserName"));

                    if (!_reader.IsDBNull(_reader.GetOrdinal("DBPassword")))
                    {
                        // The stored encrypted text is kept in SecurePassword, and the decrypted
                        // copy has NUL characters trimmed from both ends.
                        info.SecurePassword = _reader.GetString(_reader.GetOrdinal("DBPassword"));
                        info.Password = MultiUser.DecryptPassword(info.SecurePassword);
                        info.Password = info.Password.Trim('\0');
                    }

                    if (!_reader.IsDBNull(_reader.GetOrdinal("DBServerPort")))
                        info.Port = Convert.ToInt32(_reader.GetString(_reader.GetOrdinal("DBServerPort")));

                    if (!_reader.IsDBNull(_reader.GetOrdinal("ConnectionType")))
                        info.SQLServerProtocol = _reader.GetInt32(_reader.GetOrdinal("ConnectionType"));

                    if (!_reader.IsDBNull(_reader.GetOrdinal("AuthenticationMode")))
                        info.SQLAuthenticationMode = _reader.GetInt32(_reader.GetOrdinal("AuthenticationMode"));

                    // Stored codes 0, 1 and 2 map to Access, SQL Server and MySQL; any other code
                    // becomes None, which Backup skips.
                    switch (DBType)
                    {
                        case 0:
                            info.DbType = DBInfo.DbTypeEnum.Access;
                            break;
                        case 1:
                            info.DbType = DBInfo.DbTypeEnum.SQLServer;
                            break;
                        case 2:
                            info.DbType = DBInfo.DbTypeEnum.MySQL;
                            break;
                        default:
                            info.DbType = DBInfo.DbTypeEnum.None;
                            break;
                    }

                    // Tag carries the DBInfo so the OK handler can return it directly.
                    ListViewItem item = lvwDbList.Items.Add(_reader.GetString(_reader.GetOrdinal("DisplayName")));
                    item.Tag = info;

                    // An empty subitem keeps the later columns aligned under their headers when
                    // Description is null.
                    if (!_reader.IsDBNull(_reader.GetOrdinal("Description")))
                        item.SubItems.Add(_reader.GetString(_reader.GetOrdinal("Description")));
                    else
                        item.SubItems.Add("");
     
                    item.SubItems.Add(info.Name);
                    item.SubItems.Add(info.DbType.ToString());
                    item.SubItems.Add(info.Location);

                }

            }

        }

        /// <summary>
        /// Runs before the form closes on the button's OK DialogResult, so the list is filled by
        /// the time ShowDialog returns.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (lvwDbList.CheckedItems.Count > 0)
            {
                foreach (ListViewItem item in lvwDbList.CheckedItems)
                {
                    _selectedDbList.Add((DBInfo)item.Tag);
                }
            }
        }

        
    }
}
