/*
 * Gives log queries the ADO.NET command contract. Each execute method first checks that its
 * connection reports Open, then builds a LogParserDataReader and has it run the command text; the
 * connection is consulted only for its state. Only plain text commands with no timeout, parameters
 * or transactions are accepted, and the other members throw NotSupportedException. ExecuteReader
 * with CloseConnection is the only path that hands the connection to the reader, so closing that
 * reader also closes the connection.
 */
using System;
using MSUtil;
using System.Data;

namespace Data.LogParser
{
	public class LogParserCommand: IDbCommand
	{
		private CommandType _CommandType;
		private IDbConnection _Connection;
		private IDbTransaction _Transaction;

		private string _CommandText="";
		private int _CommandTimeout=0;
		private IDataParameterCollection _Parameters=null;
		private UpdateRowSource _Source=UpdateRowSource.None;

		public LogParserCommand()
		{
			System.Diagnostics.Debug.WriteLine("LogParserCommand.constructor", "LogParserCommand");
		}
		public LogParserCommand(string strCommand)
		{
			System.Diagnostics.Debug.WriteLine("LogParserCommand.constructor(str)", "LogParserCommand");
			_CommandText=strCommand;
		}
		/// <summary>
		/// LogParserDataAdapter builds its select command with this constructor; the connection is
		/// kept as a plain IDbConnection and is not opened here.
		/// </summary>
		public LogParserCommand(string strCommand, LogParserConnection conn)
		{
			System.Diagnostics.Debug.WriteLine("LogParserCommand.constructor(str, conn)", "LogParserCommand");
			_Connection=conn;
			_CommandText=strCommand;
		}
		
		public void Dispose()
		{

		}

		/// <summary>
		/// Both helpers always throw, so any statement after a call to them, such as the return
		/// null lines below, never runs.
		/// </summary>
		void NotSupported()
		{
			throw new NotSupportedException();
		}
		void NotImpl()
		{
			throw new NotImplementedException();
		}

		#region Implementation of IDbCommand
		/// <summary>
		/// Throws, so a query that is running cannot be cancelled through this command.
		/// </summary>
		public void Cancel()
		{
			System.Diagnostics.Debug.WriteLine("LogParserCommand.Cancel", "LogParserCommand");
			NotSupported();
		}
		/// <summary>
		/// Does nothing, so calling it before executing has no effect on how the query runs.
		/// </summary>
		public void Prepare()
		{
			System.Diagnostics.Debug.WriteLine("LogParserCommand.Prepare", "LogParserCommand");
			//noop
		}
		public IDbDataParameter CreateParameter()
		{
			System.Diagnostics.Debug.WriteLine("LogParserCommand.CreateParameter", "LogParserCommand");
			NotSupported();
			return null;
		}
		public int ExecuteNonQuery()
		{
			System.Diagnostics.Debug.WriteLine("LogParserCommand.ExecuteNonQuery", "LogParserCommand");
			// Only State is checked: a LogParserConnection reports Open only after its Open method
			// is called, so callers must open it first or get InvalidOperationException.
			if ((_Connection == null) ||(_Connection.State != System.Data.ConnectionState.Open ) )
				throw new System.InvalidOperationException("Connection must valid and open");

			int ret;

			// The reader gets no connection here, so ld.Close() below leaves the caller's
			// connection open.
			LogParserDataReader ld=new LogParserDataReader(_CommandText);
			ld.Execute(_CommandText);
			// Execute sets RecordsAffected to -1, so this method returns -1 for every query that
			// runs without throwing.
			ret=ld.RecordsAffected;
			ld.Close();

			return ret;
		}
		public IDataReader ExecuteReader()
		{
			System.Diagnostics.Debug.WriteLine("LogParserCommand.ExecuteReader", "LogParserCommand");
			if ((_Connection == null) ||(_Connection.State != System.Data.ConnectionState.Open ) )
				throw new System.InvalidOperationException("Connection must valid and open");			
			// The caller owns the returned reader and must close it to release the recordset; the
			// connection stays open after that Close.
			LogParserDataReader ld=new LogParserDataReader(_CommandText);
			ld.Execute(_CommandText);
			return ld;
		}
		public IDataReader ExecuteReader(CommandBehavior b)
		{
			System.Diagnostics.Debug.WriteLine("LogParserCommand.ExecuteReader(b)", "LogParserCommand");
			if ((_Connection == null) ||(_Connection.State != System.Data.ConnectionState.Open ) )
				throw new System.InvalidOperationException("Connection must valid and open");			

			// KeyInfo and SchemaOnly are only logged: the query still runs in full and the reader
			// returns rows.
			if ((b & CommandBehavior.KeyInfo) >0 )
				System.Diagnostics.Debug.WriteLine("Behavior includes KeyInfo");
			if ((b & CommandBehavior.SchemaOnly) >0 )
				System.Diagnostics.Debug.WriteLine("Behavior includes SchemaOnly");

			// With CloseConnection the reader keeps the connection and closes it from its own
			// Close, so one Close by the caller ends both.
			if ((b & CommandBehavior.CloseConnection) >0 )
			{
				System.Diagnostics.Debug.WriteLine("Behavior includes CloseConnection");
				LogParserDataReader ld=new LogParserDataReader(_CommandText, _Connection);
				ld.Execute(_CommandText);
				return ld;
			}
			else
			{
				LogParserDataReader ld=new LogParserDataReader(_CommandText);
				ld.Execute(_CommandText);
				return ld;
			}
			
		}		
		/// <summary>
		/// Throws NotImplementedException rather than NotSupportedException.
		/// </summary>
		public object ExecuteScalar()
		{
			System.Diagnostics.Debug.WriteLine("LogParserCommand.ExecuteScalar", "LogParserCommand");
			NotImpl();
			return null;
		}
		public string CommandText
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserCommand.get_CommandText", "LogParserCommand");
				return _CommandText;
			}
			set
			{
				System.Diagnostics.Debug.WriteLine("LogParserCommand.set_CommandText", "LogParserCommand");
				_CommandText=value;
			}
		}
		public int CommandTimeout
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserCommand.get_CommandTimeout", "LogParserCommand");
				return _CommandTimeout;
			}
			set
			{
				System.Diagnostics.Debug.WriteLine("LogParserCommand.set_CommandTimeout", "LogParserCommand");
				// Only zero is accepted; any other value throws before the assignment, so the
				// stored timeout stays 0.
				if (value!=0)
					NotSupported();
				_CommandTimeout=value;					
			}
		}
		public CommandType CommandType
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserCommand.get_CommandType", "LogParserCommand");
				return _CommandType;
			}
			set
			{
				System.Diagnostics.Debug.WriteLine("LogParserCommand.set_CommandType", "LogParserCommand");
				// Only Text passes; any other type throws and the stored type is left unchanged.
				if (value != CommandType.Text)
					NotSupported();
				_CommandType=value;
			}
		}
		public IDbConnection Connection
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserCommand.get_Connection", "LogParserCommand");
				return _Connection;
			}
			set
			{
				System.Diagnostics.Debug.WriteLine("LogParserCommand.set_Connection", "LogParserCommand");
				// Any IDbConnection is accepted; the execute methods read only its State.
				_Connection=value;
			}
		}
		public IDataParameterCollection Parameters
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserCommand.set_Parameters", "LogParserCommand");
				// The getter throws before returning, so even reading Parameters to check that it
				// is empty raises NotSupportedException.
				NotSupported();
				return _Parameters;
			}
		}
		public IDbTransaction Transaction
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserCommand.get_Transaction", "LogParserCommand");
				// Both accessors throw before touching the field, so the transaction is never read
				// or stored.
				NotSupported();
				return _Transaction;
			}
			set
			{
				System.Diagnostics.Debug.WriteLine("LogParserCommand.set_Transaction", "LogParserCommand");
				NotSupported();
				_Transaction=value;
			}
		}
		public UpdateRowSource UpdatedRowSource
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserCommand.get_UpdatedRowSource", "LogParserCommand");
				return _Source;
			}
			set
			{
				System.Diagnostics.Debug.WriteLine("LogParserCommand.set_UpdatedRowSource", "LogParserCommand");
				// Stored and returned only; nothing in this command acts on the value.
				_Source=value;
			}
		}
		#endregion
	}
}
