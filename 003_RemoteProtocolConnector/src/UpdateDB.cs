/*
 * Performs the SQL Server setup that joins a common database to a separate protocol database.
 * Steps include creating the protocol database with its PROTOCOL table taken from a script, and
 * registering linked servers in both directions. The common database's Protocol table is replaced
 * by a synonym that points into the protocol database. Optionally, synonyms back to the common
 * database are created along with triggers. Old rows can then be copied over and the renamed table
 * dropped. Connection strings are parsed with OleDbConnectionStringBuilder and handed to
 * SqlConnection. Each public method opens its own connections and returns log text, with
 * exceptions raised inside its try block turned into message lines.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.IO;

namespace RemoteProtocolConnector
{
    class UpdateDB
    {
        /// <summary>
        /// A database name cannot be a parameter of CREATE DATABASE, so the parameter is bracketed
        /// with QUOTENAME and run as dynamic SQL; for example, a]b becomes [a]]b].
        /// </summary>
        const string _createDB = 
            "if NOT EXISTS (SELECT * FROM sys.databases WHERE name = @name)"+
            " BEGIN"+
                " DECLARE @sql nvarchar(max);"+
                " SET @sql = N'CREATE DATABASE ' + QUOTENAME(@name);"+
                " EXEC(@sql)"+
            " END";



        /// <summary>
        /// createLink uses this lookup to skip creating a linked server whose name already exists.
        /// </summary>
        const string _check_links = "select * from sys.servers where name = @name";
        const string _linkedserver_string = "EXEC master.dbo.sp_addlinkedserver " +
            "@server = @server, "+
            "@srvproduct=N'SQL Server'";
        /// <summary>
        /// With useself False and locallogin NULL, every local login is mapped to
        /// rmtuser/rmtpassword; these arrive as NULL when the target string has no user id or
        /// password.
        /// </summary>
        const string _linkedserverlogin_string =
            "EXEC master.dbo.sp_addlinkedsrvlogin "+
            "@rmtsrvname=@rmtsrvname,"+
            "@useself=N'False',"+
            "@locallogin=NULL,"+
            "@rmtuser=@rmtuser,"+
            "@rmtpassword=@rmtpassword";

        /// <summary>
        /// {0} is a bracketed name such as [Protocol]; the xtype 'SN' filter means a table with the
        /// same name is never dropped.
        /// </summary>
        const string _dropSynonym = "IF EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].{0}') and xtype = 'SN') BEGIN DROP SYNONYM [dbo].{0} END";

        /// <summary>
        /// {0} is either empty or a server prefix such as "[HOST].", {1} is the database and {2}
        /// the bracketed object; with "", PSIM_Protocol and [Protocol] it yields CREATE SYNONYM
        /// [dbo].[Protocol] FOR [PSIM_Protocol].[dbo].[Protocol].
        /// </summary>
        const string _createSynonymTemplateString = "CREATE SYNONYM [dbo].{2} FOR {0}[{1}].[dbo].{2}";
        /// <summary>
        /// Renames only a user table (xtype U), so on a rerun, once Protocol is already a synonym,
        /// nothing is renamed.
        /// </summary>
        const string _checkCreatedAndRenameTable = "IF(EXISTS(SELECT id FROM [dbo].[sysobjects] WHERE id=OBJECT_ID(N'{0}')AND xtype=N'U')) begin EXEC sp_rename '[{0}]', '{1}'; end";

        /// <summary>
        /// Objects in the common database that are exposed inside the protocol database; they are
        /// already bracketed for direct use as {0} and {2} in the templates.
        /// </summary>
        private static readonly String[] _protocol_to_common_synonyms = {
                                                                         "[wt_device_insert]",
                                                                         "[wt_pass_insert]",
                                                                         "[wt_get_time]",
                                                                         "[wt_get_date]",
                                                                         "[v_DEFAULT_ACTION]",
                                                                         "[wt_device_region]"
                                                                       };

        /// <summary>
        /// Relative to the working directory; Form1 checks the same path to enable the create
        /// option.
        /// </summary>
        public const string _intPostUpdateSqlPath = "..\\Modules\\PSIMPostUpdate.sql";

        private OleDbConnectionStringBuilder stringToOleDbCS(String sourceConnectionString)
        {
            return new OleDbConnectionStringBuilder(sourceConnectionString);
        }

        /// <summary>
        /// Doubles closing brackets so the name can sit inside [ ]; "a]b" becomes "a]]b".
        /// </summary>
        private static String escapeName(String name)
        {
            return name.Replace("]", "]]");
        }

        /// <summary>
        /// Returns early when either string is empty, and also when both point at the same
        /// instance; otherwise it links each server to the other and concatenates both messages.
        /// </summary>
        public String CreateLinks(String commonConnectionString, String protocolConnectionString,Boolean reverseConnect)
        {
            if (String.IsNullOrEmpty(commonConnectionString) || String.IsNullOrEmpty(protocolConnectionString))
            {
                return "Server Connection - fail: Connection strings can not be empty or null \r\n";
            }
            OleDbConnectionStringBuilder ICS = stringToOleDbCS(commonConnectionString);
            OleDbConnectionStringBuilder PCS = stringToOleDbCS(protocolConnectionString);
            if (AreSameSQLInstance(ICS, PCS))
            {
                return "Create links - No connection required";
            }
            String res = createLink(ICS, PCS);
            res += createLink(PCS, ICS);
            return res;

        }

        /// <summary>
        /// Compares DataSource values case-insensitively, treating "(local)" as equal to this
        /// machine's name; for example, "(local)" and "HOST" on machine HOST match, whereas "." or
        /// "localhost" compare as different servers.
        /// </summary>
        private static bool AreSameSQLInstance(OleDbConnectionStringBuilder ICS, OleDbConnectionStringBuilder PCS)
        {
            String CN = SystemInformation.ComputerName.ToUpper();
            String IS = ICS.DataSource.ToUpper();
            String PS = PCS.DataSource.ToUpper();
            return (IS == PS) || (PS == "(LOCAL)" && IS == CN) || (PS == CN && IS == "(LOCAL)");
        }

        /// <summary>
        /// Connects with the given string, creates the database if missing, then rewrites the ref
        /// string's initial catalog to the new name and reconnects there to create the PROTOCOL
        /// table. If an exception occurs before the rewrite, the caller keeps the original string.
        /// </summary>
        public String CreateProtocolDB(ref String protocolConnectionString,String DBName)
        {
            String res = "";
            try
            {
                OleDbConnectionStringBuilder PCS = stringToOleDbCS(protocolConnectionString);
                using (SqlConnection sqlConn = new SqlConnection())
                {
                    sqlConn.ConnectionString = PCS.ConnectionString;
                    sqlConn.Open();
                    var sqlCommand = new SqlCommand(_createDB, sqlConn);
                    sqlCommand.Parameters.AddWithValue("@name", DBName.Trim());
                    sqlCommand.ExecuteNonQuery();
                    // The same command object is reused below for script text that has no
                    // parameters.
                    sqlCommand.Parameters.Clear();
                    res = "Create Protocol DB - ok\r\n";
                    if (PCS.ContainsKey("initial catalog"))
                    {
                        PCS["initial catalog"] = DBName.Trim();
                    }
                    else
                    {
                        PCS.Add("initial catalog", DBName.Trim());
                    }
                    sqlConn.Close();
                    sqlConn.ConnectionString = PCS.ConnectionString;
                    protocolConnectionString = PCS.ConnectionString;
                    sqlConn.Open();
                    //создадим в новой базе таблицу протокола, только первую, без создания индексов и т.п.
                    if (File.Exists(_intPostUpdateSqlPath))
                    {
                        // Splits the script at whitespace followed by "go" in any case and runs
                        // only the first batch containing the CREATE TABLE text; if none matches,
                        // CommandText is null and the resulting exception is logged by the catch.
                        sqlCommand.CommandText =
                            (Regex.Split(File.ReadAllText(_intPostUpdateSqlPath), @"\s[Gg][Oo]")
                            .FirstOrDefault(s => s.Contains(@"CREATE TABLE [dbo].[PROTOCOL]")));
                        sqlCommand.ExecuteNonQuery();
                        res += "Create a Protocol table - ok\r\n";
                    }
                    else
                    {
                        res += "Create table Protocol - No found script file\r\n";
                    }
                }

            }
            catch (Exception e)
            {
                res += e.Message + "\r\n";
            }
            return res;
        }

        /// <summary>
        /// Runs on the common database: it renames table Protocol to Protocol_old, then, if the
        /// protocol string names a catalog, replaces any [Protocol] synonym with one pointing at
        /// that catalog. The server prefix is the protocol DataSource, which is the same name
        /// createLink registers.
        /// </summary>
        public String CreateSynonymsIntToProt(String commonConnectionString, String protocolConnectionString)
        {
            String res = "";
            if (String.IsNullOrEmpty(commonConnectionString) || String.IsNullOrEmpty(protocolConnectionString))
            {
                return "Server Connection - fail: Connection strings can not be empty or null\r\n";
            }
            OleDbConnectionStringBuilder ICS = stringToOleDbCS(commonConnectionString);
            OleDbConnectionStringBuilder PCS = stringToOleDbCS(protocolConnectionString);

            try
            {
                using (SqlConnection sqlConn = new SqlConnection())
                {
                    sqlConn.ConnectionString = ICS.ConnectionString;
                    sqlConn.Open();
                    var sqlCommand = new SqlCommand(
                        string.Format(_checkCreatedAndRenameTable,"Protocol", "Protocol_old"),
                        sqlConn);
                    sqlCommand.ExecuteNonQuery();
                    // The string "NULL" marks a missing catalog, in which case only the rename is
                    // done.
                    var initialCatalog = PCS.ContainsKey("initial catalog") ? PCS["initial catalog"].ToString() : "NULL";
                    if (initialCatalog != "NULL")
                    {
                        sqlCommand.CommandText = string.Format(_dropSynonym, "[Protocol]");
                        sqlCommand.ExecuteNonQuery();
                        res = "Drop old synonyms in Protocol DB - ok";
                        sqlCommand.CommandText = string.Format(
                            _createSynonymTemplateString,
                            (AreSameSQLInstance(ICS, PCS) ? "" : "[" + escapeName(PCS.DataSource) + "]."),
                            escapeName(initialCatalog),
                            "[Protocol]");
                        sqlCommand.ExecuteNonQuery();
                        res += "Create new synonyms in database - ok\r\n";
                    }

                }
            }
            catch (Exception e)
            {
                res += e.Message + " \r\n";
            }
            return res;
        }

        /// <summary>
        /// The reverse direction, run on the protocol database: for each listed name, it drops and
        /// recreates a synonym pointing into the common catalog. It then executes every batch from
        /// psimtriggers.wta that mentions tr_protocol_insert_events, and needs that file in the
        /// working directory.
        /// </summary>
        public String CreateSynonymsProtocolToCommon(String commonConnectionString, String protocolConnectionString)
        {
            String res="";
            if (!File.Exists(@"psimtriggers.wta")) { return "triggers.wta not found\r\n"; }
            if (String.IsNullOrEmpty(commonConnectionString) || String.IsNullOrEmpty(protocolConnectionString))
            {
                return "Server Connection - fail: Connection strings can not be empty or null\r\n";
            }
            var ICS = stringToOleDbCS(commonConnectionString);
            var PCS = stringToOleDbCS(protocolConnectionString);
            try
            {
                using (SqlConnection sqlConn = new SqlConnection())
                {
                    sqlConn.ConnectionString = PCS.ConnectionString;
                    sqlConn.Open();
                    var sqlCommand = new SqlCommand("", sqlConn);

                    var initialCatalog = ICS.ContainsKey("initial catalog") ? ICS["initial catalog"].ToString() : "NULL";
                    if (initialCatalog != "NULL")
                    {
                        foreach (var s in _protocol_to_common_synonyms)
                        {
                            sqlCommand.CommandText = string.Format(_dropSynonym, s);
                            sqlCommand.ExecuteNonQuery();
                            res +="Drop old synonyms in Protocol DB - ok\r\n";
                            sqlCommand.CommandText = string.Format(
                                _createSynonymTemplateString,
                                (AreSameSQLInstance(ICS, PCS) ? "" : "[" + escapeName(ICS.DataSource) + "]."),
                                escapeName(initialCatalog),
                                s);
                            sqlCommand.ExecuteNonQuery();
                        }
                        res +="Create Synonyms in Protocol DB - ok\r\n";
                    }
                    var fileTriggers = File.ReadAllText(@"psimtriggers.wta");
                    // Uses the same GO-splitting as CreateProtocolDB; each selected batch runs as
                    // its own command.
                    String[] parsedFileTriggers = Regex.Split(fileTriggers, @"\s[Gg][Oo]");
                    //выбираем из файла и создаем триггер tr_protocol_insert_events
                    //создавать триггер без GO "работает" но это не так, некоторые операторы по отдельности выполнить нельзя. (objects do not exist yet.)
                    var protoTriggers = parsedFileTriggers.Where(s => s.Contains(@"tr_protocol_insert_events")).ToList();
                    foreach (var sprot in protoTriggers)
                    {
                        sqlCommand.CommandText = sprot;
                        sqlCommand.ExecuteNonQuery();
                    }
                    res += "Create triggers in Protocol - ok\r\n";
                }
            }
            catch (Exception e)
            {
                res += e.Message + " \r\n";
            }
            return res;
        }

        /// <summary>
        /// Disables all triggers on the protocol database's Protocol table, then runs INSERT…SELECT
        /// on the common connection. There Protocol is the synonym, so rows from Protocol_old land
        /// in the protocol database. The timeout is in seconds and comes from the form (0–100000,
        /// default 500); in ADO.NET, 0 means no limit.
        /// </summary>
        public String MoveOldEvents(String commonCS, String protocolCS,Int32 timeout)
        {
            var ICS = stringToOleDbCS(commonCS);
            var PCS = stringToOleDbCS(protocolCS);
            String res = "";
            try
            {
                using (SqlConnection sqlConn = new SqlConnection())
                {
                    sqlConn.ConnectionString = PCS.ConnectionString;
                    sqlConn.Open();
                    var sqlCommand = new SqlCommand("DISABLE TRIGGER all on Protocol", sqlConn);
                    sqlCommand.ExecuteNonQuery();
                    sqlConn.Close();
                }
                res+="Triggers are disabled - ok\r\n";
                // The same column list fills both sides: "insert into Protocol ([objtype], …,
                // [pk]) select [objtype], …, [pk] from Protocol_old".
                String copyProtocolEvents = string.Format(
                    "insert into Protocol ({0}) select {0} from Protocol_old",
                    "[objtype], " +
                    "[objid], "+
                    "[action], "+
                    "[region_id], "+
                    "[param0],"+
                    "[param1], "+
                    "[param2], "+
                    "[param3], "+
                    "[user_param_double], "+
                    "[date], "+
                    "[time], "+
                    "[time2], "+
                    "[owner], "+ 
                    "[pk]");
                // The finally block re-enables the triggers even when the copy fails, before the
                // outer catch logs the error.
                try
                {
                    using (SqlConnection sqlConn = new SqlConnection())
                    {
                        sqlConn.ConnectionString = ICS.ConnectionString;
                        sqlConn.Open();
                        var sqlCommand = new SqlCommand(copyProtocolEvents, sqlConn);
                        sqlCommand.CommandTimeout = timeout;
                        sqlCommand.ExecuteNonQuery();
                        sqlConn.Close();
                    }
                    res+="Events have been moved\r\n";
                }
                finally
                {
                    using (SqlConnection sqlConn = new SqlConnection())
                    {
                        sqlConn.ConnectionString = PCS.ConnectionString;
                        sqlConn.Open();
                        var sqlCommand = new SqlCommand("ENABLE TRIGGER all on Protocol", sqlConn);
                        sqlCommand.ExecuteNonQuery();
                    }
                    res+="Triggers enabled - ok\r\n";
                }
            }
            catch (Exception e)
            {
                
                res += e.Message+" \r\n";
            }

            return res;
        }

        /// <summary>
        /// Drops Protocol_old on the common database; its rows are only preserved if MoveOldEvents
        /// ran first.
        /// </summary>
        public String DropOldProtocolTable(String commonCS)
        {
            var ICS = stringToOleDbCS(commonCS);
            String res = "";
            try
            {
                using(var sqlConn=new SqlConnection())
                {
                    sqlConn.ConnectionString = ICS.ConnectionString;
                    sqlConn.Open();
                    var sqlCommand = new SqlCommand("drop table Protocol_old", sqlConn);
                    sqlCommand.ExecuteNonQuery();
                }
                res+="Default Protocol table has been deleted\r\n";
            }
            catch(Exception e)
            {
                res+=e.Message +" \r\n";
            }

            return res;
        }

        /// <summary>
        /// On the primary server, looks up the target's DataSource in sys.servers; only when it is
        /// absent does this add a linked server and a login mapping with the target's credentials.
        /// The success line is appended whenever nothing throws, including when the link already
        /// existed.
        /// </summary>
        private String createLink(OleDbConnectionStringBuilder primaryDB, OleDbConnectionStringBuilder targetDB)
        {
            String res="";
            try
            {
                using (SqlConnection sqlConn = new SqlConnection())
                {
                    sqlConn.ConnectionString = primaryDB.ConnectionString;
                    sqlConn.Open();      
                    var sqlCommand=new SqlCommand(_check_links,sqlConn);
                    sqlCommand.Parameters.AddWithValue("@name", targetDB.DataSource);
                    var connectionExist=sqlCommand.ExecuteReader();
                    if (!connectionExist.HasRows)
                    {
                        // Closing the connection also closes the open data reader, which would
                        // otherwise block further commands on this connection.
                        sqlConn.Close();
                        sqlConn.Open();
                        sqlCommand=new SqlCommand(_linkedserver_string,sqlConn);
                        sqlCommand.Parameters.AddWithValue("@server", targetDB.DataSource);
                        sqlCommand.ExecuteNonQuery();
                        // A missing user id or password is sent as DBNull, so the stored procedure
                        // receives NULL.
                        object userID = targetDB.ContainsKey("user id") ? (object)targetDB["user id"].ToString() : DBNull.Value;
                        object pass = targetDB.ContainsKey("password") ? (object)targetDB["password"].ToString() : DBNull.Value;
                        sqlCommand = new SqlCommand(_linkedserverlogin_string, sqlConn);
                        sqlCommand.Parameters.AddWithValue("@rmtsrvname", targetDB.DataSource);
                        sqlCommand.Parameters.AddWithValue("@rmtuser", userID);
                        sqlCommand.Parameters.AddWithValue("@rmtpassword", pass);
                        sqlCommand.ExecuteNonQuery();
                    }

                }
                res += String.Format("{0} conected to {1} - ok\r\n", primaryDB.DataSource, targetDB.DataSource);
            }
            catch(Exception e)
            {
                res += e.Message + " \r\n";
            }
            return res;
        }
    }
}
