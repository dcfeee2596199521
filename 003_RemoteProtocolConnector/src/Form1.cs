/*
 * Shows a window that gathers two connection strings and a few options, then runs the UpdateDB
 * steps in a fixed order when Start is clicked, appending each returned message to the log box.
 * The constructor first hooks an assembly resolver that loads missing DLLs from embedded
 * resources. It then enables option groups according to which files exist in the working directory
 * and restores the two connection strings saved in RPC.config. Start writes that file only when it
 * does not exist yet.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Data.ConnectionUI;
using System.Data.OleDb;
using System.IO;

namespace RemoteProtocolConnector
{
    public partial class Form1 : Form
    {
        const string _rpc_config = "RPC.config";
        public Form1()
        {
            // Registered before InitializeComponent so that any assembly the runtime fails to find
            // is looked up among this program's embedded resources.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                String resourceName = new AssemblyName(args.Name).Name + ".dll";
                var resource = Array.Find(GetType().Assembly.GetManifestResourceNames(), element => element.EndsWith(resourceName));
                if (resource == null)
                {
                    // Returning null lets the runtime raise its normal load failure.
                    return null;
                }

                using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                {
                    Byte[] assemblyData = new Byte[stream.Length];
                    stream.Read(assemblyData, 0, assemblyData.Length);
                    return Assembly.Load(assemblyData);
                }
            };

            InitializeComponent();
            // CreateSynonymsProtocolToCommon reads the same file from the same relative path, so
            // the WorkTime options are only offered when it can succeed.
            gpbWTConfig.Enabled = File.Exists("psimtriggers.wta");
            chkCreateProtocolDB.Enabled = File.Exists(UpdateDB._intPostUpdateSqlPath);
            // Line one holds the common string and line two the protocol string, in the order
            // btnStart_Click writes them.
            if (File.Exists(_rpc_config))
            {
                StreamReader sr = File.OpenText(_rpc_config);
                tbxConnectionString.Text = sr.ReadLine();
                tbxProtocolCS.Text = sr.ReadLine();
                sr.Close();
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            tbxConnectionString.Text = getConnectionString(tbxConnectionString.Text);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            tbxProtocolCS.Text = getConnectionString(tbxProtocolCS.Text);
        }

        /// <summary>
        /// Opens the connection dialog limited to SQL Server and prefilled with the current string;
        /// anything other than OK returns the string unchanged.
        /// </summary>
        private string getConnectionString(string currentCS)
        {
            string result = currentCS;
            DataConnectionDialog dcd = new DataConnectionDialog();
            DataSource mssqlDB = new DataSource("SqlServers", "SqlServers");
            mssqlDB.Providers.Add(DataProvider.SqlDataProvider);
            dcd.DataSources.Add(mssqlDB);
            dcd.ConnectionString = currentCS;

            if (DataConnectionDialog.Show(dcd) == DialogResult.OK)
            {
                result = dcd.ConnectionString;
            }
            return result;
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            // Strings of 10 characters or fewer become empty, so the UpdateDB methods report them
            // through their empty-string checks instead of trying to connect.
            string iCS = tbxConnectionString.Text.Length > 10 ? tbxConnectionString.Text : "";
            string pCS = tbxProtocolCS.Text.Length > 10 ? tbxProtocolCS.Text : "";
            tbxLog.Text = "Start\r\n";
            UpdateDB updater = new UpdateDB();
            if (chkCreateProtocolDB.Checked)
            {
                // With no usable protocol string, the database is created on the common server;
                // pCS is passed by ref and comes back pointing at the new catalog, which is also
                // shown in the box.
                pCS = pCS.Length > 10 ? pCS : iCS;
                tbxLog.Text += updater.CreateProtocolDB(ref pCS, tbxProtocolDBName.Text);
                tbxProtocolCS.Text = pCS;
            }
            tbxLog.Text += updater.CreateLinks(iCS, pCS, chkReversConn.Checked ||chkWTSynonyms.Checked);
            // Must run after the links, because cross-server synonyms name the linked server; it
            // also renames Protocol to Protocol_old, which the move and drop steps below rely on.
            tbxLog.Text += updater.CreateSynonymsIntToProt(iCS, pCS);

            if(chkWTSynonyms.Checked)
            {
                tbxLog.Text += updater.CreateSynonymsProtocolToCommon(iCS, pCS);
            }

            if (chkMoveEvents.Checked)
            {
                tbxLog.Text += updater.MoveOldEvents(iCS, pCS, (Int32)nudInsertTimeOut.Value);
            }
            // Dropping comes after moving, since MoveOldEvents reads Protocol_old.
            if (chkDropOldProtocol.Checked)
            {
                tbxLog.Text += updater.DropOldProtocolTable(iCS);
            }
            // Saved only on the first run, so connection strings changed later in the dialogs are
            // not written back.
            if(!File.Exists(_rpc_config))
            {
                StreamWriter sw = File.CreateText(_rpc_config);
                sw.WriteLine(iCS);
                sw.WriteLine(pCS +"\r\n");
                sw.Close();
            }
            tbxLog.Text += "All operations successfully completed";
        }

        private void chkCreateProtocolDB_CheckedChanged(object sender, EventArgs e)
        {
            tbxProtocolDBName.Enabled = chkCreateProtocolDB.Checked;
        }

        private void chkMoveEvents_CheckedChanged(object sender, EventArgs e)
        {
            nudInsertTimeOut.Enabled = chkMoveEvents.Checked;
        }
    }
}
