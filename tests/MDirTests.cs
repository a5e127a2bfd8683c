/*
 * Tests the MDirProv2 provider, whose command text is a directory path and whose rows are the
 * entries of that directory. Each test makes a fresh temporary folder with two files and a
 * subfolder. The tests read it through a reader, ExecuteNonQuery, a factory-built adapter and a
 * command on a closed connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using RENRITIA.MDirProv2;
using Xunit;

namespace Tests
{
    public class MDirTests
    {
        private static string NewDirectory()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            // The file contents give sizes of 3 and 5 bytes, which the size assertions expect.
            File.WriteAllText(Path.Combine(dir, "a.txt"), "abc");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "hello");
            // The subfolder is expected with size 0 and type Directory.
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            return dir;
        }

        [Fact]
        public void ReaderGivesOneRowPerEntry()
        {
            MDirConnection connection = new MDirConnection();
            connection.Open();
            DbDataReader reader = new MDirCommand(NewDirectory(), connection).ExecuteReader(CommandBehavior.CloseConnection);
            Dictionary<string, string> rows = new Dictionary<string, string>();
            while (reader.Read())
            {
                // The entries were created moments ago, so any sane creation date falls within the
                // last hour.
                Assert.True(reader.GetDateTime(3) > DateTime.Now.AddHours(-1));
                rows.Add(reader.GetString(0), reader.GetInt64(1) + " " + reader.GetString(2));
            }
            Assert.Equal(new Dictionary<string, string> { { "a.txt", "3 File" }, { "b.txt", "5 File" }, { "sub", "0 Directory" } }, rows);
            // The schema row for Name must mark it unique, since entry names in one folder cannot
            // repeat.
            DataRow name = reader.GetSchemaTable().Rows[reader.GetOrdinal("Name")];
            Assert.Equal("Name", name["ColumnName"]);
            Assert.True((bool)name["IsUnique"]);

            Assert.Equal(ConnectionState.Open, connection.State);
            reader.Close();
            // CloseConnection makes closing the reader close the connection too.
            Assert.Equal(ConnectionState.Closed, connection.State);
        }

        [Fact]
        public void ExecuteNonQueryCountsEntries()
        {
            MDirConnection connection = new MDirConnection();
            connection.Open();
            Assert.Equal(3, new MDirCommand(NewDirectory(), connection).ExecuteNonQuery());
        }

        [Fact]
        public void FactoryFillsTableWithEntries()
        {
            // Registering under an invariant name lets GetFactory find the provider without a
            // configuration file.
            DbProviderFactories.RegisterFactory("RENRITIA.MDirProv2", MDirFactory.Instance);
            DbProviderFactory factory = DbProviderFactories.GetFactory("RENRITIA.MDirProv2");
            DbConnection connection = factory.CreateConnection();
            DbCommand command = connection.CreateCommand();
            command.CommandText = NewDirectory();
            DbDataAdapter adapter = factory.CreateDataAdapter();
            adapter.SelectCommand = command;

            DataTable table = new DataTable();
            // The connection is never opened here; DbDataAdapter.Fill opens a closed connection
            // itself and closes it again.
            Assert.Equal(3, adapter.Fill(table));
            Assert.Equal(new[] { "Name", "Size", "Type", "CreationDate" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName, table.Columns[2].ColumnName, table.Columns[3].ColumnName });
            // Size is compared as a long because the column holds Int64 values.
            Assert.Equal(5L, table.Select("Name = 'b.txt'")[0]["Size"]);
        }

        [Fact]
        public void CommandOnClosedConnectionThrows()
        {
            MDirCommand command = new MDirCommand(NewDirectory(), new MDirConnection());
            Assert.Throws<InvalidOperationException>(() => command.ExecuteReader());
            Assert.Throws<InvalidOperationException>(() => command.ExecuteNonQuery());
        }
    }
}
