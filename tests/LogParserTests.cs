/*
 * Tests the Data.LogParser provider and the FtpFailedLoginReport program against W3C FTP logs
 * written to fresh temporary folders. Each test builds its own log, so the tests share no files.
 * The provider tests cover a reader, ExecuteNonQuery, a data adapter and a closed connection. The
 * report test swaps the process-wide current directory and console streams and restores them
 * afterwards.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Data.LogParser;
using Xunit;

namespace Tests
{
	public class LogParserTests
	{
		/// <summary>
		/// The column order here fixes how each space-separated log line below is split into
		/// values.
		/// </summary>
		const string Fields="#Fields: date time c-ip cs-username cs-method cs-uri-stem sc-status";

		private static string NewLog()
		{
			string path=Path.Combine(Directory.CreateTempSubdirectory().FullName, "ex261201.log");
			File.WriteAllLines(path, new[] { "#Version: 1.0", Fields,
				"2026-12-01 08:00:01 192.0.2.1 - [1]USER bob 331",
				"2026-12-01 08:00:02 192.0.2.1 - [1]PASS - 530",
				"2026-12-01 08:00:03 192.0.2.1 - [1]PASS - 530",
				"2026-12-01 08:00:04 192.0.2.2 - [2]PASS - 530",
				"2026-12-01 08:00:05 192.0.2.3 bob [3]PASS - 230" });
			return path;
		}

		private static string Query()
		{
			return "select c-ip, count(1) from " + NewLog() + " where sc-status=530 group by c-ip";
		}

		[Fact]
		public void ReportCountsFailedLoginsPerDateAndAddress()
		{
			string dir=Directory.CreateTempSubdirectory().FullName;
			// The logs sit under the folder made current below, so a path relative to that folder
			// reaches them.
			string logs=Path.Combine(dir, "WINDOWS", "system32", "Logfiles", "MSFTPSVC1");
			Directory.CreateDirectory(logs);
			File.WriteAllLines(Path.Combine(logs, "ex261201.log"), new[] { Fields,
				"2026-12-01 08:00:01 192.0.2.1 - [1]PASS - 530",
				"2026-12-01 08:00:02 192.0.2.1 - [1]PASS - 530",
				"2026-12-01 08:00:03 192.0.2.2 bob [2]PASS - 230" });
			File.WriteAllLines(Path.Combine(logs, "ex261202.log"), new[] { Fields,
				"2026-12-02 08:00:01 192.0.2.2 - [3]USER bob 331",
				"2026-12-02 08:00:02 192.0.2.2 - [3]PASS - 530" });

			string cwd=Directory.GetCurrentDirectory();
			TextReader stdin=Console.In;
			TextWriter stdout=Console.Out;
			StringWriter output=new StringWriter();
			try
			{
				Directory.SetCurrentDirectory(dir);
				// An empty input makes any console read end at once instead of waiting.
				Console.SetIn(new StringReader(""));
				Console.SetOut(output);
				FtpFailedLoginReport.Main(new string[0]);
			}
			finally
			{
				// The current directory and console streams are shared by the whole process, so
				// they are restored even when Main throws.
				Directory.SetCurrentDirectory(cwd);
				Console.SetIn(stdin);
				Console.SetOut(stdout);
			}
			string text=output.ToString();
			Assert.DoesNotContain("Exception", text);
			Assert.Matches(@"2026-12-01 +192\.0\.2\.1 +2 ", text);
			Assert.Matches(@"2026-12-02 +192\.0\.2\.2 +1 ", text);
			Assert.Contains("Number of rows = 2", text);
		}

		[Fact]
		public void ReaderGivesRowsOfQuery()
		{
			LogParserConnection connection=new LogParserConnection();
			connection.Open();
			// CloseConnection ties the connection to the reader; the checks after Close and after
			// the using block rely on it.
			IDataReader reader=new LogParserCommand(Query(), connection).ExecuteReader(CommandBehavior.CloseConnection);
			Assert.Equal("c-ip", reader.GetName(0));
			Assert.Equal("count(1)", reader.GetName(1));
			DataTable schema=reader.GetSchemaTable();
			Assert.Equal(typeof(string), schema.Rows[0]["DataType"]);
			// The stub turns SQLite's long counts into Int32, so count(1) is reported as int.
			Assert.Equal(typeof(int), schema.Rows[1]["DataType"]);

			Assert.True(reader.Read());
			Assert.Equal("192.0.2.1", reader.GetString(0));
			Assert.Equal(2, reader.GetInt32(1));
			Assert.True(reader.Read());
			Assert.Equal("192.0.2.2", reader["c-ip"]);
			Assert.Equal(1, reader.GetInt32(1));
			Assert.False(reader.Read());

			reader.Close();
			Assert.Equal(ConnectionState.Closed, connection.State);

			connection.Open();
			using (IDataReader disposed=new LogParserCommand(Query(), connection).ExecuteReader(CommandBehavior.CloseConnection))
				Assert.True(disposed.Read());
			Assert.Equal(ConnectionState.Closed, connection.State);
		}

		[Fact]
		public void ExecuteNonQueryRunsQuery()
		{
			LogParserConnection connection=new LogParserConnection();
			connection.Open();
			// The query still runs; -1 is the expected result, not a row count.
			Assert.Equal(-1, new LogParserCommand(Query(), connection).ExecuteNonQuery());
		}

		[Fact]
		public void AdapterFillsRowsAndSchema()
		{
			LogParserConnection connection=new LogParserConnection();
			connection.Open();
			LogParserDataAdapter adapter=new LogParserDataAdapter(Query(), connection);

			DataSet dataSet=new DataSet();
			Assert.Equal(2, adapter.Fill(dataSet));
			Assert.Equal(2, dataSet.Tables[0].Rows.Count);
			DataTable table=new DataTable();
			Assert.Equal(2, adapter.Fill(table));
			Assert.Equal(2, table.Select("[c-ip] = '192.0.2.1'")[0][1]);

			DataSet schema=new DataSet();
			adapter.FillSchema(schema, SchemaType.Mapped);
			Assert.Equal("c-ip", schema.Tables[0].Columns[0].ColumnName);
			Assert.Equal(typeof(int), schema.Tables[0].Columns[1].DataType);
			// FillSchema gives the columns and their types but no rows.
			Assert.Equal(0, schema.Tables[0].Rows.Count);
		}

		[Fact]
		public void CommandOnClosedConnectionThrows()
		{
			LogParserCommand command=new LogParserCommand(Query(), new LogParserConnection());
			// The connection was never opened, so both execute methods must refuse.
			Assert.Throws<InvalidOperationException>(() => command.ExecuteReader());
			Assert.Throws<InvalidOperationException>(() => command.ExecuteNonQuery());
		}
	}
}
