/*
 * Creates a SQLite table, inserts two rows, prints each table's columns, and writes every table to
 * one XML file. SQL.Execute returns an empty string on success or the error text. For a list of
 * statements it returns the number that failed. The database path in args[0] is required; the XML
 * path defaults to that path plus ".xml".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

// Usage: mono Example.exe DATABASE.db [XMLFILE]
public class Program
{
	public static void Main(string[] args)
	{
		DBconnection db = new DBconnection();
		db.conn1 = "Data Source=" + args[0];
		string xmlfile = args.Length > 1 ? args[1] : args[0] + ".xml";
		// The same list is reused for both inserts. The first SQL_Builder call rewrites "first
		// name" to "[first name]" in place, and the second call keeps it.
		ArrayList columns = new ArrayList { "id", "first name", "age" };
		string create = SQL.SQL_Builder("people", new ArrayList { "INTEGER", "TEXT", "REAL" }, new ArrayList { "id", "[first name]", "age" }, "", SQL.CommandType._CreateTable);
		Console.WriteLine(create + " -> \"" + SQL.Execute(create, db.conn1) + "\"");
		ArrayList inserts = new ArrayList();
		inserts.Add(SQL.SQL_Builder("people", new ArrayList { 1, "O'Brien", 41.5 }, columns, "", SQL.CommandType._INSERT));
		inserts.Add(SQL.SQL_Builder("people", new ArrayList { 2, "Ann", DBNull.Value }, columns, "", SQL.CommandType._INSERT));
		foreach (string insert in inserts)
			Console.WriteLine(insert);
		// Prints 0 when both inserts run; the NULL age in the second row is written as SQL NULL.
		Console.WriteLine("failed: " + SQL.Execute(inserts, db.conn1));
		List<string> tables = new List<string>();
		foreach (string table in SQL.GetTables(db.conn1))
		{
			tables.Add(table);
			Console.Write("table " + table + ":");
			foreach (DataColumn column in SQL.GetColumns(table, db.conn1))
				Console.Write(" [" + column.ColumnName + "]");
			Console.WriteLine();
		}
		// The collected names make all tables go into the single file at xmlfile.
		new export().xml(tables, xmlfile, db);
		Console.WriteLine("wrote " + xmlfile);
	}
}
