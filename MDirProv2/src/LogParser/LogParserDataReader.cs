/*
 * Runs a query through the MSUtil log query engine and exposes the result as a forward-only
 * ADO.NET data reader. Execute fills four parallel lists with one entry per column: names, .NET
 * types, sizes and a value slot. Read then moves a LogRecordsetEnumerator along the recordset and
 * copies the current record's values into those slots, which every typed getter reads by column
 * index. Read returns rows only after Execute has run, and one result set is all the reader
 * offers.
 */
using System;
using MSUtil;
using System.Data;
using System.Collections;

namespace Data.LogParser
{
	public class LogParserDataReader: System.Data.IDataReader, IEnumerable
	{
		private int _depth=0;
		private bool _isClosed=false;
		/// <summary>
		/// Stays 0 until Execute sets it to -1.
		/// </summary>
		int _RecordsAffected;
		private int _fieldCount=0;

		/// <summary>
		/// -1 after Execute; Read adds one per record it moves onto, so the first record is row 0.
		/// </summary>
		internal int _CurrentRow;

		/// <summary>
		/// Set only by the constructor used for CommandBehavior.CloseConnection; when it is not
		/// null, Close closes it too.
		/// </summary>
		private System.Data.IDbConnection _Connection=null;
		private ILogQuery _lp=null;
		internal ILogRecordset rs=null;
		internal System.Collections.IEnumerator _ie=null;

		/// <summary>
		/// The four lists are parallel and indexed by column ordinal, and after Execute each holds
		/// exactly _fieldCount entries. _cols holds the current record's values and is overwritten
		/// by each successful Read.
		/// </summary>
		internal ArrayList _names=new ArrayList();
		internal ArrayList _types=new ArrayList();
		internal ArrayList _cols=new ArrayList();
		internal ArrayList _sizes=new ArrayList();

		internal LogParserDataReader()
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.constructor", "LogParserDataReader");
		}
		/// <summary>
		/// The command text is not stored; Execute receives it separately.
		/// </summary>
		internal LogParserDataReader(string command)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.constructor", "LogParserDataReader(cmd)");
		}
		internal LogParserDataReader(string command, System.Data.IDbConnection conn)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.constructor", "LogParserDataReader(cmd, conn)");
			_Connection=conn;
		}

		public void Dispose()
		{
			Close();
		}

		void NotSupported()
		{
			throw new NotSupportedException();
		}

		#region IDataReader implementation

		/// <summary>
		/// Builds one schema row per column from _names, _sizes and _types, with fixed flags: no
		/// column allows DB null, every column is read-only, none is a key, and precision and scale
		/// are 0. Before Execute the table has its columns but no rows.
		/// </summary>
		public System.Data.DataTable GetSchemaTable()
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetSchemaTable", "LogParserDataReader");
			System.Data.DataTable ret=new System.Data.DataTable();
			ret.Columns.Add("ColumnName",			 typeof(string));
			ret.Columns.Add("ColumnSize"	,		 typeof(int));
			ret.Columns.Add("ColumnOrdinal",		 typeof(int));
			ret.Columns.Add("NumericPrecision",		 typeof(short));
			ret.Columns.Add("NumericScale"	,		 typeof(short));
			ret.Columns.Add("DataType",				 typeof(System.Type));
			ret.Columns.Add("AllowDBNull",			 typeof(bool));
			ret.Columns.Add("IsReadOnly",			 typeof(bool));
			ret.Columns.Add("IsUnique",				 typeof(bool));
			ret.Columns.Add("IsRowVersion",			 typeof(bool));
			ret.Columns.Add("IsKey",				 typeof(bool));
			ret.Columns.Add("IsAutoIncrement",		 typeof(bool));
			ret.Columns.Add("IsLong",				 typeof(bool));

			for (int i=0; i<_fieldCount; i++)
			{
				System.Data.DataRow r=ret.NewRow();
				r["ColumnName"]=_names[i];
				r["ColumnSize"]=_sizes[i];
				r["ColumnOrdinal"]=i;
				r["NumericPrecision"]=0;
				r["NumericScale"]=0;
				r["DataType"]=_types[i];
				r["AllowDBNull"]=false;
				r["IsReadOnly"]=true;
				r["IsUnique"]=false;
				r["IsRowVersion"]=false;
				r["IsKey"]=false;
				r["IsAutoIncrement"]=false;
				r["IsLong"]=false;
				ret.Rows.Add(r);
			}
			return ret;
		}
		public void Close()
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.Close", "LogParserDataReader");
			// Close can be repeated: rs is nulled after the recordset is closed, so a second call
			// skips it.
			_isClosed=true;
			if (rs!=null)
				rs.close();
			rs=null;
			_lp=null;
			// Only a reader built for CommandBehavior.CloseConnection has a connection here; other
			// readers leave the caller's connection open.
			if (_Connection!=null)
				_Connection.Close();
		}
		public bool NextResult()
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.NextResult", "LogParserDataReader");
			//MULTI SELECT NOT SUPPORTED
			return false;
		}		
		public bool Read()
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.Read", "LogParserDataReader");
			// Before Execute _ie is null and Read returns false. Once the records run out MoveNext
			// returns false, and _cols keeps the last record's values.
			if (_ie!=null)
			{
				bool ret=_ie.MoveNext();
				if (ret)
				{
					_CurrentRow++;
					ILogRecord rowdata=(ILogRecord) _ie.Current;
					// Copies by ordinal, so getValue(i) fills slot i; for a two-column record,
					// slots 0 and 1 then hold exactly that record's two values.
					for (int i=0; i<_fieldCount; i++)
						_cols[i]=rowdata.getValue(i);
				}
				return ret;
			}
			else
				return false;
		}
		public int Depth
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataReader.get_Depth", "LogParserDataReader");
				return _depth;
			}
		}
		public bool IsClosed
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataReader.get_IsClosed", "LogParserDataReader");
				return _isClosed;
			}
		}
		public int RecordsAffected
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataReader.get_RecordsAffected", "LogParserDataReader");
				return _RecordsAffected;
			}
		}
		#endregion
		#region IDataRecord implementation		
		/// <summary>
		/// The typed getters unbox _cols[i] with no conversion. The stored object must be exactly
		/// the requested type or the cast throws InvalidCastException; a null slot read as a value
		/// type throws NullReferenceException. For example, a boxed int read with GetInt64 fails.
		/// </summary>
		public bool GetBoolean(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetBoolean", "LogParserDataReader");
			return (bool)_cols[i];
		}
		public byte GetByte(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetByte", "LogParserDataReader");
			return (byte) _cols[i];
		}
		public long GetBytes(int i, long fieldoffset, byte[] buffer, int length, int bufferoffset)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetBytes", "LogParserDataReader");
			NotSupported();
			return 0;
		}
		public char GetChar(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetChar", "LogParserDataReader");
			return (char) _cols[i];
		}
		public long GetChars(int i, long fieldoffset, char[] buffer, int length, int bufferoffset)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetChars", "LogParserDataReader");
			NotSupported();
			return 0;
		}
		public IDataReader GetData(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetData", "LogParserDataReader");
			NotSupported();
			return (IDataReader) _cols[i];
		}
		public string GetDataTypeName(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetDataTypeName", "LogParserDataReader");
			// Returns the full type name, such as System.Int32; for a column whose type Execute
			// did not map, the entry is null and ToString throws.
			return _types[i].ToString();
		}
		public DateTime GetDateTime(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetDateTime", "LogParserDataReader");
			return (DateTime) _cols[i];
		}
		public decimal GetDecimal(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetDecimal", "LogParserDataReader");
			return (decimal) _cols[i];
		}
		public double GetDouble(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetDouble", "LogParserDataReader");
			return (double) _cols[i];
		}
		public Type GetFieldType(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetFieldType", "LogParserDataReader");
			return (Type) _types[i];
		}
		public float GetFloat(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetFloat", "LogParserDataReader");
			return (float) _cols[i];
		}
		public Guid GetGuid(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetGuid", "LogParserDataReader");
			return (Guid) _cols[i];
		}
		public short GetInt16(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetInt16", "LogParserDataReader");
			return (short) _cols[i];
		}
		public int GetInt32(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetInt32", "LogParserDataReader");
			return (int) _cols[i];
		}
		public long GetInt64(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetInt64", "LogParserDataReader");
			return (long) _cols[i];
		}
		public string GetName(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetName", "LogParserDataReader");
			return (string) _names[i];
		}
		public int GetOrdinal(string name)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetOrdinal", "LogParserDataReader");
			// IndexOf compares with Equals, so the match is exact and case-sensitive; an unknown
			// name gives -1.
			return _names.IndexOf(name);			
		}
		public string GetString(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetString", "LogParserDataReader");
			return (string) _cols[i];
		}
		public object GetValue(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetValue", "LogParserDataReader");
			return _cols[i];
		}
		public int GetValues(object[] values)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.GetValues", "LogParserDataReader");
			// values must have at least _fieldCount slots; any slots past that are left untouched.
			for (int i=0; i<_fieldCount; i++)
				values[i]=_cols[i];
			return _fieldCount;
		}
		public bool IsDBNull(int i)
		{
			System.Diagnostics.Debug.WriteLine("LogParserDataReader.IsDBNull", "LogParserDataReader");
			// A value counts as missing when it is null or is DBNull.Value.
			return _cols[i]==null || _cols[i]==DBNull.Value;
		}
		public int FieldCount
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataReader.get_FieldCount", "LogParserDataReader");
				return _fieldCount;
			}
		}
		public object this [string name]
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataReader.get_this[string]", "LogParserDataReader");
				// An unknown name gives index -1, which the ArrayList indexer rejects with
				// ArgumentOutOfRangeException.
				return this[_names.IndexOf(name)];
			}
		}
		public object this [int i]
		{
			get 
			{
				System.Diagnostics.Debug.WriteLine("LogParserDataReader.get_this[int]", "LogParserDataReader");
				return _cols[i];
			}
		}		
		#endregion

		#region IEnumerable implementation
		 
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// DbEnumerator calls Read on this reader, so a foreach over it uses the same
			// forward-only position as direct Read calls.
			return new System.Data.Common.DbEnumerator(this);
		}

		#endregion

		/// <summary>
		/// Calling Execute again discards the earlier result: the lists are cleared and refilled
		/// from the new recordset.
		/// </summary>
		internal void Execute(string command)
		{
			_lp =new LogQueryClassClass();
			rs=_lp.Execute(command, null);
			_RecordsAffected=-1;

			_fieldCount=rs.getColumnCount();
			_cols.Clear();
			_names.Clear();
			_types.Clear();
			_sizes.Clear();

			for (int i=0; i<_fieldCount; i++)
			{
				_cols.Add(null);
				_names.Add(rs.getColumnName(i));
				Type DotNetType=null;
				int size=0;
				// Maps the engine's column type codes to .NET types. Example: INTEGER and STRING
				// columns give the types Int32 and String with sizes 0 and 1024. A code not listed
				// leaves the type null and the size 0.
				switch (rs.getColumnType(i))
				{
					case (int) LogParserDataTypeEnum.INTEGER:
						DotNetType=typeof(System.Int32);
						break;
					case (int) LogParserDataTypeEnum.REAL:
						DotNetType=typeof(System.Double);
						break;
					case (int) LogParserDataTypeEnum.STRING:
						DotNetType=typeof(System.String);
						size=1024;
						break;
					case (int) LogParserDataTypeEnum.TIMESTAMP:
						DotNetType=typeof(System.DateTime);
						break;
				}
				_types.Add(DotNetType);
				_sizes.Add(size);
				
			}
			// The row counter and a fresh enumerator are set here so that the next Read returns
			// the first record.
			_CurrentRow=-1;
			_ie=new LogRecordsetEnumerator(rs);
			_isClosed=false;
		}
	}

	/// <summary>
	/// Turns the recordset's cursor calls into IEnumerator, which LogParserDataReader.Read drives.
	/// </summary>
	internal class LogRecordsetEnumerator: System.Collections.IEnumerator
	{
		private ILogRecordset _r=null;
		private bool _firstTime=true;
		internal LogRecordsetEnumerator(ILogRecordset Recordset)
		{
			_r=Recordset;
			// Logs the recordset's last error text when the enumerator is created.
			System.Diagnostics.Debug.WriteLine(_r.lastError);
		}
		#region IEnumerator Members

		/// <summary>
		/// The position is left unchanged, so the recordset can be walked only once.
		/// </summary>
		public void Reset()
		{
			//Reset unsupported
		}
		public object Current
		{
			get
			{
				// Asks the recordset for the record under its cursor on each access; the record is
				// not cached.
				return _r.getRecord();
			}
		}
		public bool MoveNext()
		{
			// Trace for two records: the first call stays on record one and returns true, the
			// second moves to record two and returns true, and the third moves past the end and
			// returns false. An empty recordset returns false on the first call.
			if (!_firstTime)
			{
				_r.moveNext();
				if ( _r.atEnd() )
					return false;
				else
					return true;
			}
			else
			{
				_firstTime=false;
				return !_r.atEnd();
				//the recordset is already positioned on its first record
				//when it is handed over, so the first call does not move
			}
		}
		#endregion
	}
 }
