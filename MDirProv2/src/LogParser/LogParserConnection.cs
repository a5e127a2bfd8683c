/*
 * Acts as the ADO.NET connection for log queries while holding no real session: Open and Close
 * only switch the state flag that LogParserCommand checks before executing. CreateCommand hands
 * out commands already bound to this object, and a reader made with CloseConnection calls Close
 * here when it is closed. Transactions and database changes throw NotSupportedException.
 */
using System;
using MSUtil;
using System.Data;

namespace Data.LogParser
{
	public class LogParserConnection: IDbConnection
	{
		private string _ConnectionString="";
		private int _ConnectionTimeout=0;
		private string _Database="";
		/// <summary>
		/// Starts Closed, so commands throw InvalidOperationException until Open is called.
		/// </summary>
		private System.Data.ConnectionState _State=System.Data.ConnectionState.Closed;

		public LogParserConnection()
		{
			System.Diagnostics.Debug.WriteLine("LogParserConnection.constructor", "LogParserConnection");
		}

		public void Dispose()
		{
			
		}

		void NotSupported()
		{
			throw new NotSupportedException();
		}
		void NotImpl()
		{
			throw new NotImplementedException();
		}

		#region implementatio of IDbConnection
		
		public IDbTransaction BeginTransaction(System.Data.IsolationLevel iso)
		{
			System.Diagnostics.Debug.WriteLine("LogParserConnection.BeginTransaction(iso)", "LogParserConnection");
			NotSupported();
			return null;
		}
		public IDbTransaction BeginTransaction()
		{
			System.Diagnostics.Debug.WriteLine("LogParserConnection.BeginTransaction()", "LogParserConnection");
			NotSupported();
			return null;
		}
		public void ChangeDatabase(string newdb)
		{
			System.Diagnostics.Debug.WriteLine("LogParserConnection.ChangeDatabase", "LogParserConnection");
			NotSupported();
		}
		public void Close()
		{
			System.Diagnostics.Debug.WriteLine("LogParserConnection.Close", "LogParserConnection");
			// Only resets the flag; a reader that is already executing keeps reading its
			// recordset.
			_State=System.Data.ConnectionState.Closed;
		}
		public IDbCommand CreateCommand()
		{
			System.Diagnostics.Debug.WriteLine("LogParserConnection.CreateCommand", "LogParserConnection");
			IDbCommand cmd=new LogParserCommand();
			// Binding the command here lets it pass its null check; it still needs this connection
			// opened before executing.
			cmd.Connection=this;
			return cmd;
		}
		public void Open()
		{
			System.Diagnostics.Debug.WriteLine("LogParserConnection.Open", "LogParserConnection");
			// Nothing is opened, so calling Open again just leaves the state Open.
			_State=System.Data.ConnectionState.Open;
		}
	
		
		public string ConnectionString
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserConnection.get_ConnectionString", "LogParserConnection");
				return _ConnectionString;
			}
			set
			{
				System.Diagnostics.Debug.WriteLine("LogParserConnection.set_ConnectionString", "LogParserConnection");
				// Stored and returned as given; no parsing happens here.
				_ConnectionString=value;
			}
		}
		/// <summary>
		/// There is no setter, so this stays 0, just as Database below stays empty.
		/// </summary>
		public int ConnectionTimeout
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserConnection.get_ConnectionTimeout", "LogParserConnection");
				return _ConnectionTimeout;
			}
		}
		public string Database
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserConnection.get_Database", "LogParserConnection");
				return _Database;
			}
		}
		public System.Data.ConnectionState State
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserConnection.get_ConnectionState", "LogParserConnection");
				return _State;
			}
		}
		#endregion
	}
}
