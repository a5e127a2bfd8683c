/*
 * Adapts log queries to DbDataAdapter so that a DataSet or DataTable can be filled from a
 * LogParserCommand. Only the select command can be set and read; the insert, update and delete
 * accessors and the row update event factories throw NotSupportedException, which leaves the
 * adapter read-only. The select command comes from a constructor or the SelectCommand property,
 * and its connection must be opened before a fill runs it.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Data.LogParser
{
	public class LogParserDataAdapter: System.Data.Common.DbDataAdapter, System.Data.IDbDataAdapter
	{
		/// <summary>
		/// These three fields stay null: their accessors throw before assigning or returning them.
		/// </summary>
		System.Data.IDbCommand _InsertCommand;
		System.Data.IDbCommand _UpdateCommand;
		System.Data.IDbCommand _DeleteCommand;
		System.Data.IDbCommand _SelectCommand;

		public LogParserDataAdapter()
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.constructor", "LogParserDataAdapter");
		}
		public LogParserDataAdapter(LogParserCommand cmd)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.constructor(cmd)", "LogParserDataAdapter");
			// The command is stored as given; its connection and text are not checked here.
			_SelectCommand=cmd;
		}
		public LogParserDataAdapter(string strCommand, LogParserConnection conn)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.constructor(string, conn)", "LogParserDataAdapter");
			// Builds the select command from text and connection; the connection is not opened
			// here.
			_SelectCommand=new LogParserCommand(strCommand, conn);
		}

		void NotSupported()
		{
			throw new NotSupportedException();
		}
		void NotImpl()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Both factories throw, so no row update event arguments are ever built for this adapter.
		/// </summary>
		protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.CreateRowUpdatedEvent", "LogParserDataAdapter");
			NotSupported();
			return null;
		}
		protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.CreateRowUpdatingEvent", "LogParserDataAdapter");
			NotSupported();
			return null;
		}
		/// <summary>
		/// These overrides only log; the event arguments they receive are not used.
		/// </summary>
		protected override void OnRowUpdated(RowUpdatedEventArgs args)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.OnRowUpdated", "LogParserDataAdapter");
		}
		protected override void OnRowUpdating(RowUpdatingEventArgs args)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.get_OnRowUpdating", "LogParserDataAdapter");
		}
		#region IDbDataAdapter Members

		public System.Data.IDbCommand InsertCommand
		{
			get
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.get_InsertCommand", "LogParserDataAdapter");
				NotSupported();
				return _InsertCommand;
			}
			set
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.set_InsertCommand", "LogParserDataAdapter");
				NotSupported();
				_InsertCommand=value;
			}
		}
		public System.Data.IDbCommand UpdateCommand
		{
			get
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.get_UpdateCommand", "LogParserDataAdapter");
				NotSupported();
				return _UpdateCommand;
			}
			set
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.set_UpdateCommand", "LogParserDataAdapter");
				NotSupported();
				_UpdateCommand=value;
			}
		}
		public System.Data.IDbCommand DeleteCommand
		{
			get
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.get_DeleteCommand", "LogParserDataAdapter");
				NotSupported();
				return _DeleteCommand;
			}
			set
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.set_DeleteCommand", "LogParserDataAdapter");
				NotSupported();
				_DeleteCommand=value;
			}
		}
		public System.Data.IDbCommand SelectCommand
		{
			get
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.get_SelectCommand", "LogParserDataAdapter");
				return _SelectCommand;
			}
			set
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataAdapter.set_SelectCommand", "LogParserDataAdapter");
				// Any IDbCommand is accepted, not only a LogParserCommand; the command's own
				// execute methods decide how it runs.
				_SelectCommand=value;
			}
		}

		#endregion
	}
}
