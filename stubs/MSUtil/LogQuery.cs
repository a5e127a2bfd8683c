// Stand-in for MSUtil, the COM library of Microsoft Log Parser 2.2, which runs on Windows only.
// It reads W3C extended log files (the #Fields: line names the columns, values are separated by spaces),
// loads their rows into an in-memory SQLite table and runs the query there.
// It knows no other input format, none of Log Parser's own functions, and gives no TIMESTAMP columns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace MSUtil
{
	public enum LogParserDataTypeEnum { INTEGER = 1, REAL = 2, STRING = 3, TIMESTAMP = 4 }

	public interface ILogQuery
	{
		ILogRecordset Execute(string query, object inputFormat);
	}

	public interface ILogRecordset
	{
		int getColumnCount();
		string getColumnName(int index);
		int getColumnType(int index);
		ILogRecord getRecord();
		void moveNext();
		bool atEnd();
		void close();
		string lastError { get; }
	}

	public interface ILogRecord
	{
		object getValue(int index);
	}

	public class LogQueryClassClass: ILogQuery
	{
		/// <summary>
		/// inputFormat is never read, so W3C parsing is used whatever object is passed; Log Parser
		/// takes the input format and its settings from that object.
		/// </summary>
		public ILogRecordset Execute(string query, object inputFormat)
		{
			Match from=Regex.Match(query, @"\bfrom\s+(\S+)", RegexOptions.IgnoreCase);
			if (!from.Success)
				throw new COMException("Error parsing query: FROM clause not found");
			// A leading drive letter is stripped and the rest is resolved against the current
			// directory, so C:\WINDOWS\x.log is read from ./WINDOWS/x.log; Log Parser opens the
			// Windows path as written.
			string path=Regex.Replace(from.Groups[1].Value.Replace('\\', '/'), "^[A-Za-z]:/?", "");
			string dir=Path.GetDirectoryName(Path.GetFullPath(path));
			string[] files=Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path)) : new string[0];
			if (files.Length==0)
				throw new COMException("Cannot open <from-entity>: no file matches " + from.Groups[1].Value);
			Array.Sort(files);

			using (SqliteConnection db=new SqliteConnection("Data Source=:memory:"))
			{
				db.Open();
				List<string> columns=new List<string>();
				foreach (string file in files)
				{
					SqliteCommand insert=null;
					foreach (string line in File.ReadLines(file))
					{
						if (line.StartsWith("#Fields:"))
						{
							string[] fields=line.Substring(8).Split(' ', StringSplitOptions.RemoveEmptyEntries);
							List<string> names=new List<string>(), parameters=new List<string>();
							insert=new SqliteCommand("", db);
							for (int i=0; i<fields.Length; i++)
							{
								string column="\"" + fields[i] + "\"";
								if (!columns.Contains(fields[i]))
								{
									new SqliteCommand(columns.Count==0 ? "create table logfile (" + column + ")" : "alter table logfile add column " + column, db).ExecuteNonQuery();
									columns.Add(fields[i]);
								}
								names.Add(column);
								parameters.Add("$p" + i);
								insert.Parameters.AddWithValue("$p" + i, DBNull.Value);
							}
							insert.CommandText="insert into logfile (" + string.Join(",", names) + ") values (" + string.Join(",", parameters) + ")";
						}
						else if (insert!=null && line.Length>0 && !line.StartsWith("#"))
						{
							string[] values=line.Split(' ');
							for (int i=0; i<insert.Parameters.Count; i++)
							{
								long number;
								insert.Parameters[i].Value=i>=values.Length ? DBNull.Value : long.TryParse(values[i], out number) ? (object) number : values[i];
							}
							insert.ExecuteNonQuery();
						}
					}
				}

				string sql=query.Substring(0, from.Groups[1].Index) + "logfile" + query.Substring(from.Groups[1].Index + from.Groups[1].Length);
				foreach (string c in columns)
					if (c.Contains("-"))
						sql=Regex.Replace(sql, @"(?<![\w\-""])" + Regex.Escape(c) + @"(?![\w\-""])", "\"" + c + "\"");
				try
				{
					return new LogRecordset(new SqliteCommand(sql, db).ExecuteReader());
				}
				catch (SqliteException e)
				{
					throw new COMException("Error executing query: " + e.Message);
				}
			}
		}
	}

	internal class LogRecordset: ILogRecordset
	{
		private List<string> _names=new List<string>();
		private List<int> _types=new List<int>();
		private List<object[]> _rows=new List<object[]>();
		private int _current=0;

		internal LogRecordset(SqliteDataReader reader)
		{
			for (int i=0; i<reader.FieldCount; i++)
			{
				_names.Add(reader.GetName(i));
				_types.Add(0);
			}
			while (reader.Read())
			{
				object[] row=new object[reader.FieldCount];
				reader.GetValues(row);
				for (int i=0; i<row.Length; i++)
					if (row[i] is string)
						_types[i]=(int) LogParserDataTypeEnum.STRING;
					else if (row[i] is double)
						_types[i]=Math.Max(_types[i], (int) LogParserDataTypeEnum.REAL);
					else if (row[i] is long)
						_types[i]=Math.Max(_types[i], (int) LogParserDataTypeEnum.INTEGER);
				_rows.Add(row);
			}
			reader.Close();
			for (int i=0; i<_types.Count; i++)
			{
				if (_types[i]==0)
					_types[i]=(int) LogParserDataTypeEnum.STRING;
				foreach (object[] row in _rows)
					if (row[i]!=DBNull.Value)
						row[i]=_types[i]==(int) LogParserDataTypeEnum.INTEGER ? Convert.ToInt32(row[i])
							: _types[i]==(int) LogParserDataTypeEnum.REAL ? Convert.ToDouble(row[i]) : (object) Convert.ToString(row[i]);
			}
		}

		public int getColumnCount() { return _names.Count; }
		public string getColumnName(int index) { return _names[index]; }
		public int getColumnType(int index) { return _types[index]; }
		public ILogRecord getRecord() { return new LogRecord(_rows[_current]); }
		public void moveNext() { _current++; }
		public bool atEnd() { return _current>=_rows.Count; }
		public void close() { _rows.Clear(); }
		public string lastError { get { return ""; } }
	}

	internal class LogRecord: ILogRecord
	{
		private object[] _values;
		internal LogRecord(object[] values) { _values=values; }
		public object getValue(int index) { return _values[index]; }
	}
}
