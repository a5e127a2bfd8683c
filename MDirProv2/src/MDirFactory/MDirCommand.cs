/*
 * Implements a command that treats its text as a directory path and returns a reader listing that
 * directory's entries. The owning MDirConnection must be Open before either execute method runs.
 * Each execute builds a fresh MDirDataReader and calls its GetDirectory with the path before it
 * returns the reader or reads the count. Only plain text commands with a timeout of 0 are
 * accepted. Parameters, transactions, cancelling and scalar results throw, and every member writes
 * a Debug trace under the "MDirCommand" category.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;

namespace RENRITIA.MDirProv2
{
    public class MDirCommand: DbCommand
    {
        public MDirCommand()
        {
            Debug.WriteLine("MDirCommand.constructor", "MDirCommand");
        }

        /// <summary>
        /// Stores the path to list but leaves the connection null, so executing throws until
        /// Connection is set to an open connection.
        /// </summary>
        public MDirCommand(string strCommand)
        {
            Debug.WriteLine("MDirCommand.constructor(str)", "MDirCommand");
            _CommandText = strCommand;
        }

        /// <summary>
        /// Keeps conn as the connection that the execute methods test for null and Open state, so
        /// this command can run as soon as conn is opened.
        /// </summary>
        public MDirCommand(string strCommand, MDirConnection conn)
        {
            Debug.WriteLine("MDirCommand.constructor(str, conn)", "MDirCommand");
            _Connection = conn;
            _CommandText = strCommand;
        }

        /// <summary>
        /// Shared helper that lets unsupported members throw in one call; any return statement
        /// written after a call to it is never reached.
        /// </summary>
        private void NotSupported()
        {
            throw new NotSupportedException();
        }

        private void NotImpl()
        {
            throw new NotImplementedException();
        }

        #region DbCommand overrides

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public override void Cancel()
        {
            Debug.WriteLine("MDirCommand.Cancel", "MDirCommand");
            NotSupported();
        }

        /// <summary>
        /// Only logs and returns; nothing is prepared, and executing afterwards behaves exactly as
        /// without this call.
        /// </summary>
        public override void Prepare()
        {
            Debug.WriteLine("MDirCommand.Prepare", "MDirCommand");
        }

        /// <summary>
        /// Returns the number of entries (files plus subdirectories) directly inside the directory
        /// named by CommandText; e.g. a folder holding 3 files and 2 subfolders gives 5.
        /// </summary>
        public override int ExecuteNonQuery()
        {
            Debug.WriteLine("MDirCommand.ExecuteNonQuery", "MDirCommand");
            if (_Connection == null || _Connection.State != ConnectionState.Open)
                throw new InvalidOperationException("Connection must valid and open");
            int rc;
            // The reader is built without the connection, so closing it below leaves the
            // connection open.
            MDirDataReader dr = new MDirDataReader(_CommandText);
            // GetDirectory must run before RecordsAffected is read, because it sets the count; a
            // path that does not exist makes DirectoryInfo.GetFileSystemInfos throw
            // DirectoryNotFoundException here.
            dr.GetDirectory(_CommandText);
            rc = dr.RecordsAffected;
            dr.Close();
            return rc;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            Debug.WriteLine("MDirCommand.ExecuteDbDataReader(b)", "MDirCommand");

            if (_Connection == null || _Connection.State != ConnectionState.Open)
                throw new InvalidOperationException("Connection must valid and open");

            // KeyInfo and SchemaOnly are only logged; the reader is filled and returned the same
            // way, and GetSchemaTable works on it either way.
            if ((behavior & CommandBehavior.KeyInfo) > 0)
                Debug.WriteLine("Behavior includes KeyInfo");

            if ((behavior & CommandBehavior.SchemaOnly) > 0)
                Debug.WriteLine("Behavior includes SchemaOnly");

            MDirDataReader rdr;
            // With CloseConnection the connection is handed to the reader, so reader.Close also
            // closes this connection; otherwise the reader holds none and the connection stays
            // open after it.
            if ((behavior & CommandBehavior.CloseConnection) > 0)
            {
                Debug.WriteLine("Behavior includes CloseConnection");
                rdr = new MDirDataReader(_CommandText, _Connection);
                // The entry list is taken now, at execute time, so files added or removed later do
                // not change the rows this reader returns.
                rdr.GetDirectory(_CommandText);
                return rdr;
            }
            else
            {
                rdr = new MDirDataReader(_CommandText);
                rdr.GetDirectory(_CommandText);
                return rdr;
            }
        }

        /// <summary>
        /// Always throws NotImplementedException; the return below it is never reached.
        /// </summary>
        public override object ExecuteScalar()
        {
            Debug.WriteLine("MDirCommand.ExecuteScalar", "MDirCommand");
            NotImpl();
            return null;
        }
        #endregion

        #region DbCommand properties

        /// <summary>
        /// Holds the directory path to list; it is not parsed or checked until one of the execute
        /// methods runs.
        /// </summary>
        public override string CommandText
        {
            get
            {
                Debug.WriteLine("MDirCommand.get_CommandText", "MDirCommand");
                return _CommandText;
            }
            set
            {
                Debug.WriteLine("MDirCommand.set_CommandText", "MDirCommand");
                _CommandText = value;
            }
        }

        public override int CommandTimeout
        {
            get
            {
                Debug.WriteLine("MDirCommand.get_CommandTimeout", "MDirCommand");
                return _CommandTimeout;
            }
            set
            {
                Debug.WriteLine("MDirCommand.set_CommandTimeout", "MDirCommand");
                // Only 0 is accepted; any other value throws before the field is assigned, so the
                // stored timeout stays 0.
                if (value != 0)
                    NotSupported();
                _CommandTimeout = value;
            }
        }

        public override CommandType CommandType
        {
            get
            {
                Debug.WriteLine("MDirCommand.get_CommandType", "MDirCommand");
                return _CommandType;
            }
            set
            {
                Debug.WriteLine("MDirCommand.set_CommandType", "MDirCommand");
                // Only CommandType.Text is accepted; StoredProcedure or TableDirect throw and
                // leave the stored value unchanged.
                if (value != CommandType.Text)
                    NotSupported();
                _CommandType = value;
            }
        }
        #endregion

        #region DbCommand protected properties

        /// <summary>
        /// Reached through the public Connection property; the execute methods test only this
        /// value's null check and State, so any DbConnection can be stored here.
        /// </summary>
        protected override DbConnection DbConnection
        {
            get
            {
                Debug.WriteLine("MDirCommand.get_Connection", "MDirCommand");
                return _Connection;
            }
            set
            {
                Debug.WriteLine("MDirCommand.set_Connection", "MDirCommand");
                _Connection = value;
            }
        }

        /// <summary>
        /// Getting Parameters always throws NotSupportedException, so any code that touches
        /// cmd.Parameters fails even if it adds nothing.
        /// </summary>
        protected override DbParameterCollection DbParameterCollection
        {
            get
            {
                Debug.WriteLine("MDirCommand.set_Parameters", "MDirCommand");
                NotSupported();
                return _Parameters;
            }
        }

        /// <summary>
        /// Both getting and setting Transaction throw before the field is touched, so _Transaction
        /// is never assigned.
        /// </summary>
        protected override DbTransaction DbTransaction
        {
            get
            {
                Debug.WriteLine("MDirCommand.get_Transaction", "MDirCommand");
                NotSupported();
                return _Transaction;
            }
            set
            {
                Debug.WriteLine("MDirCommand.set_Transaction", "MDirCommand");
                NotSupported();
                _Transaction = value;
            }
        }
        #endregion

        #region DbCommand design time properties

        public override bool DesignTimeVisible
        {
            get
            {
                Debug.WriteLine("MDirCommand.get_DesignTimeVisible", "MDirCommand");
                return _DesignTimeVisible;
            }
            set
            {
                Debug.WriteLine("MDirCommand.set_DesignTimeVisible", "MDirCommand");
                _DesignTimeVisible = value;
            }
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get
            {
                Debug.WriteLine("MDirCommand.get_UpdatedRowSource", "MDirCommand");
                return _Source;
            }
            set
            {
                Debug.WriteLine("MDirCommand.set_UpdatedRowSource", "MDirCommand");
                _Source = value;
            }
        }
        #endregion

        #region Protected DbCommand methods

        protected override DbParameter CreateDbParameter()
        {
            Debug.WriteLine("MDirCommand.CreateDbParameter", "MDirCommand");
            NotImpl();
            return null;
        }
        #endregion

        #region Data

        /// <summary>
        /// Path that is listed when no command text has been given.
        /// </summary>
        private string _CommandText = "C:\\"; // DbCommand.CommandText
        private int _CommandTimeout = 0; // DbCommand.CommandTimeout
        private CommandType _CommandType; // DbCommand.CommandType
        private DbConnection _Connection; // DbCommand.DbConnection
        private DbParameterCollection _Parameters = null; // DbCommand.DbParameterCollection
        private DbTransaction _Transaction; // DbCommand.DbTransaction
        private bool _DesignTimeVisible = false; // DbCommand.DesignTimeVisible
        private UpdateRowSource _Source = UpdateRowSource.None; // DbCommand.UpdatedRowSource
        #endregion
    }
}
