/*
 * Runs one Log Parser query over FTP log files and prints the result twice, first by streaming
 * rows through the IDataReader and then by filling a DataSet through LogParserDataAdapter. The
 * query counts, for each date and client IP, the PASS commands answered with status 530. Both
 * passes use the same opened connection and the same query text. DisplayTables prints every table
 * and its rows, then every relation's parent rows with their child rows, pausing for console input
 * between sections.
 */
using System;
using System.Data;

namespace Data.LogParser
{
	public class FtpFailedLoginReport
    {
        public FtpFailedLoginReport()
        {
        }
		
		public static int Main(string[] args)
		{
            try
            {
                // The connection is opened once, before the command and the adapter below use it.
                LogParserConnection connection = new LogParserConnection();
                connection.Open();

                // Grouping yields one row per date and client IP, with the count in the third
                // column; three matching lines from one IP on one date give a single row with
                // count 3.
                string query = @"select date, c-ip, count(1) from c:\WINDOWS\system32\Logfiles\MSFTPSVC1\ex*.log where cs-method like '%PASS' and sc-status=530 group by date, c-ip";
                LogParserCommand command = new LogParserCommand(query, connection);                

                // Use the DataReader object a la ADO.NET
                IDataReader dataReader = command.ExecuteReader();
                DataTable schemaTable = dataReader.GetSchemaTable();
                // Read returns false after the last grouped row. For each row, every field is
                // printed by name, then column 1 (c-ip) is printed twice: once via GetValues into
                // an array sized to FieldCount, once via GetValue.
                while (dataReader.Read())
                {
                    Console.WriteLine("--- begin row ---");
                    for (int i = 0; i < dataReader.FieldCount; i++)
                        Console.WriteLine("Column {0}: {1}", dataReader.GetName(i), dataReader[i]);
                    object[] vals = new object[dataReader.FieldCount];
                    int valueCount = dataReader.GetValues(vals);
                    Console.WriteLine(vals[1].ToString());
                    
                    object value = dataReader.GetValue(1);
                    Console.WriteLine(value.ToString());
                }

                // Use the DataAdapter object a la ADO.NET
                DataSet dataSet = new DataSet();
                LogParserDataAdapter dataAdapter = new LogParserDataAdapter(query, connection);
                dataAdapter.Fill(dataSet);

                DataTable table = new DataTable();
                // The query is filled a second time, into a standalone table, and Fill returns its
                // row count.
                int rows = dataAdapter.Fill(table);

                // The schema is applied with table mappings after the data is already loaded.
                dataAdapter.FillSchema(dataSet, SchemaType.Mapped); 
                foreach (DataTable tbl in dataSet.Tables)
                    Console.WriteLine("Table {0} has {1} rows", tbl.TableName, tbl.Rows.Count);

                DisplayTables(dataSet);
            }
            catch (Exception e)
            {
                // Main still returns 0 after an exception, so the exit code does not show failure.
                Console.WriteLine("Exception: " + e.Message );
                Console.WriteLine( e.StackTrace );
            }
			return 0;
		}

        #region Helper functions to display data
        public static void DisplayTables(DataSet dataset)
        {
            try
            {
                if (dataset == null)
                {
                    Console.WriteLine("The DataSet is null");
                    return;
                }
            
                Console.WriteLine("\r\nDataSet: \r\n" + dataset.DataSetName + " contains ...");
                Console.WriteLine("No of Tables: {0}  Table content ...\r\n", dataset.Tables.Count);
                // Console.Read blocks until input arrives, so each section waits for the user.
                Console.Read();

                foreach (DataTable tbl in dataset.Tables)
                {
                    Console.WriteLine("TableName = " + tbl.TableName);
                    Console.WriteLine("{0}","---------");
                    
                    Console.WriteLine("Columns ...\r\n");
                //List columns
                    foreach (DataColumn col in tbl.Columns)
                        Console.Write("{0,-30}", col.ColumnName);

                    Console.WriteLine("\r\nNumber of rows = " + tbl.Rows.Count);

                //List Rows
                    Console.WriteLine("Rows ...\r\n");
                    foreach (DataRow row in tbl.Rows)
                    {
                        foreach (object item in row.ItemArray)
                            Console.Write("{0,-30}", item.ToString());
                        Console.WriteLine();
                    }
                        
                    Console.Read();
                    Console.WriteLine();

                }
                Console.Read();
                // The array keeps the collection's order, so list[i] and dataset.Relations[i] are
                // the same relation. Child rows are found through it and indented by a tab under
                // their parent.
                DataRelation[] list = new DataRelation[dataset.Relations.Count];
                dataset.Relations.CopyTo(list, 0);
                for (int i = 0; i < list.Length; i++)
                {
                    Console.WriteLine(list[i].RelationName);
                    DataTable parentTable = list[i].ParentTable;
                    Console.WriteLine();
                    foreach (DataRow row in parentTable.Rows)
                    {
                        for (int j = 0; j < parentTable.Columns.Count; j++)
                            Console.Write("{0} = " + row[j] + "\t", parentTable.Columns[j].ColumnName);
                        Console.WriteLine();
                        foreach (DataRow cRow in row.GetChildRows(dataset.Relations[i]))
                        {
                            for (int j = 0; j < list[i].ChildTable.Columns.Count; j++)
                                Console.Write("\t{0} = " + cRow[j], list[i].ChildTable.Columns[j].ColumnName);
                            Console.WriteLine();
                        }
                    }
                    Console.WriteLine();
                }
                Console.WriteLine();
            }
            catch (Exception e)
            {
                // The full exception text is printed and is not rethrown to Main.
                Console.WriteLine("Exception: {0}", e.ToString());
            }
        }

        #endregion
    }
}
