// Stand-in for Microsoft.Data.ConnectionUI (the connection dialog library, not served by any registry).
// Only what 003 RemoteProtocolConnector calls: a dialog in which the user edits the connection string;
// OK tells the caller to take the edited string.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Data.ConnectionUI
{
    /// <summary>
    /// A kind of data source with the providers that can open it.
    /// </summary>
    public class DataSource
    {
        public DataSource(string name, string displayName)
        {
            Providers = new List<DataProvider>();
        }

        public ICollection<DataProvider> Providers { get; private set; }
    }

    /// <summary>
    /// A data provider; only SQL Server's is known.
    /// </summary>
    public class DataProvider
    {
        public static readonly DataProvider SqlDataProvider = new DataProvider();
    }

    /// <summary>
    /// Shows the connection string in an editable box with OK and Cancel.
    /// </summary>
    public class DataConnectionDialog : Form
    {
        private readonly TextBox _connectionString = new TextBox();

        public DataConnectionDialog()
        {
            DataSources = new List<DataSource>();
            Text = "Connection Properties";
            ClientSize = new System.Drawing.Size(480, 70);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            _connectionString.SetBounds(10, 10, 460, 20);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.SetBounds(310, 40, 75, 23);
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(395, 40, 75, 23);
            Controls.AddRange(new Control[] { _connectionString, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public ICollection<DataSource> DataSources { get; private set; }

        public string ConnectionString
        {
            get { return _connectionString.Text; }
            set { _connectionString.Text = value; }
        }

        /// <summary>
        /// Shows the dialog modally and tells which button closed it.
        /// </summary>
        public static DialogResult Show(DataConnectionDialog dialog)
        {
            return dialog.ShowDialog();
        }
    }
}
