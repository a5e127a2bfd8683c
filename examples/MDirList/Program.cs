/*
 * Registers the MDirFactory provider under an invariant name, runs the first command-line argument
 * as command text, and prints each returned row's Name, Size, Type and CreationDate columns.
 */
using System;
using System.Data.Common;
using RENRITIA.MDirProv2;

namespace MDirList
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // Registration must come before GetFactory, which throws for an unregistered invariant
            // name.
            DbProviderFactories.RegisterFactory("RENRITIA.MDirProv2", MDirFactory.Instance);
            DbProviderFactory factory = DbProviderFactories.GetFactory("RENRITIA.MDirProv2");

            DbConnection connection = factory.CreateConnection();
            connection.Open();
            DbCommand command = connection.CreateCommand();
            // Running with no arguments throws IndexOutOfRangeException here.
            command.CommandText = args[0];
            DbDataReader reader = command.ExecuteReader();
            // The format left-aligns Name in 30 characters, right-aligns Size in 12 and
            // left-aligns Type in 10.
            while (reader.Read())
                Console.WriteLine("{0,-30} {1,12} {2,-10} {3}", reader["Name"], reader["Size"], reader["Type"], reader["CreationDate"]);
            reader.Close();
            connection.Close();
        }
    }
}
