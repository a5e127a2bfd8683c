/*
 * Implements a connection that holds no external resource: Open and Close only change the reported
 * State. MDirCommand checks that State before executing, and a reader made with
 * CommandBehavior.CloseConnection sets it back to Closed when the reader closes. Commands created
 * here are already bound to this connection. The descriptive properties return fixed empty values
 * or 0, and changing database throws.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;

namespace RENRITIA.MDirProv2
{
    public class MDirConnection: DbConnection
    {
        public MDirConnection()
        {
            Debug.WriteLine("MDirConnection.constructor", "MDirConnection");
        }

        /// <summary>
        /// Returns null instead of a transaction object; nothing is started or tracked.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel iso)
        {
            Debug.WriteLine("MDirConnection.BeginDbTransaction", "MDirConnection");
            return null;
        }

        #region Helper methods

        private void NotSupported()
        {
            throw new NotSupportedException();
        }

        private void NotImpl()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region DbConnection methods

        public override void ChangeDatabase(string newdb)
        {
            Debug.WriteLine("MDirConnection.ChangeDatabase", "MDirConnection");
            NotSupported();
        }

        /// <summary>
        /// Only marks State as Closed; readers that were already executed keep their directory
        /// listing and can still be read.
        /// </summary>
        public override void Close()
        {
            Debug.WriteLine("MDirConnection.Close", "MDirConnection");
            _State = ConnectionState.Closed;
        }

        /// <summary>
        /// Setting Connection reaches MDirCommand's DbConnection setter, so the new command can run
        /// as soon as this connection is open.
        /// </summary>
        protected override DbCommand CreateDbCommand()
        {
            Debug.WriteLine("MDirConnection.CreateDbCommand", "MDirConnection");
            DbCommand cmd = new MDirCommand();
            cmd.Connection = this;
            return cmd;
        }
        /// <summary>
        /// Nothing is validated or acquired, and ConnectionString is not read; State becomes Open
        /// even if it already was.
        /// </summary>
        public override void Open()
        {
            Debug.WriteLine("MDirConnection.Open", "MDirConnection");
            _State = ConnectionState.Open;
        }
        #endregion

        #region DbConnection properties

        /// <summary>
        /// Kept exactly as set; nothing in this class parses it.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                Debug.WriteLine("MDirConnection.get_ConnectionString", "MDirConnection");
                return _ConnectionString;
            }
            set
            {
                Debug.WriteLine("MDirConnection.set_ConnectionString", "MDirConnection");
                _ConnectionString = value;
            }
        }

        /// <summary>
        /// Always 0, and there is no setter.
        /// </summary>
        public override int ConnectionTimeout
        {
            get
            {
                Debug.WriteLine("MDirConnection.get_ConnectionTimeout", "MDirConnection");
                return _ConnectionTimeout;
            }
        }

        public override string Database
        {
            get
            {
                Debug.WriteLine("MDirConnection.get_Database", "MDirConnection");
                return _Database;
            }
        }

        public override string DataSource
        {
            get
            {
                Debug.WriteLine("MDirConnection.get_DataSource", "MDirConnection");
                return _DataSource;
            }
        }

        public override string ServerVersion
        {
            get
            {
                Debug.WriteLine("MDirConnection.get_ServerVersion", "MDirConnection");
                return _ServerVersion;
            }
        }

        /// <summary>
        /// Only Open and Closed are ever reported; Open and Close are the only members that change
        /// this value.
        /// </summary>
        public override ConnectionState State
        {
            get
            {
                Debug.WriteLine("MDirConnection.get_ConnectionState", "MDirConnection");
                return _State;
            }
        }
        #endregion

        private string _ConnectionString = ""; // DbConnection.ConnectionString
        private int _ConnectionTimeout = 0; // DbConnection.ConnectionTimeout
        private string _Database = ""; // DbConnection.Database
        private string _DataSource = ""; // DbConnection.DataSource
        private string _ServerVersion = ""; // DbConnection.ServerVersion
        private ConnectionState _State = ConnectionState.Closed; // DbConnection.State
    }
}
