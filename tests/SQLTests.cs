/*
 * Runs the SQL helper against fresh SQLite files in the temp folder and checks the results with
 * direct SQLiteCommand reads. Scalar reads through its own connection, so each check is
 * independent of the helper under test. Parallel runs are disabled because tests change
 * CurrentCulture, answer dialogs through a shared static timer, and delete a settings file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SQLTests
{
	public static string TempFile(string extension)
	{
		// A new GUID each time, so no two tests share a file.
		return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
	}

	// A connection string for a new SQLite file in the temp folder, with the statements run on it.
	public static string NewDb(params string[] statements)
	{
		string conn = "Data Source=" + TempFile(".db");
		foreach (string statement in statements)
			Assert.Equal("", SQL.Execute(statement, conn));
		return conn;
	}

	static object Scalar(string conn, string sql)
	{
		using (SQLiteConnection c = new SQLiteConnection(conn))
		{
			c.Open();
			return new SQLiteCommand(sql, c).ExecuteScalar();
		}
	}

	[Fact]
	public void ExecuteReturnsEmptyOrTheError()
	{
		string conn = NewDb("CREATE TABLE t (a INTEGER)");
		Assert.Equal("", SQL.Execute("INSERT INTO t VALUES (1)", conn));
		// COUNT(*) comes back from SQLite as a long, hence 1L and not 1.
		Assert.Equal(1L, Scalar(conn, "SELECT COUNT(*) FROM t"));
		Assert.Contains("no such table", SQL.Execute("SELECT * FROM missing", conn));
	}

	[Fact]
	public void BatchCountsFailedStatements()
	{
		string conn = NewDb("CREATE TABLE t (a INTEGER)");
		// Four entries: two inserts succeed, one fails on the missing table, and the non-string 5
		// is not counted. The result is 1, and the batch goes on after the failure.
		Assert.Equal(1, SQL.Execute(new ArrayList { "INSERT INTO t VALUES (1)", "INSERT INTO missing VALUES (1)", 5, "INSERT INTO t VALUES (2)" }, conn));
		Assert.Equal(2L, Scalar(conn, "SELECT COUNT(*) FROM t"));
		// A connection that cannot open counts as one failure.
		Assert.Equal(1, SQL.Execute(new ArrayList { "SELECT 1" }, "Data Source=/missing/folder/x.db"));
	}

	[Fact]
	public void BuiltStatementsRun()
	{
		// Saved here and restored in finally so the German culture cannot leak into later tests.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Numbers are written with a decimal point where the culture uses a comma.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		string conn;
		try
		{
			conn = NewDb(SQL.SQL_Builder("p", new ArrayList { "INTEGER", "TEXT", "BOOLEAN" }, new ArrayList { "id", "first name", "ok" }, "", SQL.CommandType._CreateTable));
			ArrayList columns = new ArrayList { "id", "first name", "ok" };
			// Under de-DE, 1.5 must still be written as 1.5. Written as 1,5 it would add a value
			// and the insert would fail. The quote in O'Brien is escaped.
			Assert.Equal("", SQL.Execute(SQL.SQL_Builder("p", new ArrayList { 1.5, "O'Brien", true }, columns, "", SQL.CommandType._INSERT), conn));
			Assert.Equal("[first name]", columns[1]);
			// The list now holds the bracketed name, which stays as it is.
			Assert.Equal("", SQL.Execute(SQL.SQL_Builder("p", new ArrayList { 2, "Ann", DBNull.Value }, columns, "", SQL.CommandType._INSERT), conn));
			Assert.Equal("", SQL.Execute(SQL.SQL_Builder("p", new ArrayList { "Bo", false }, new ArrayList { "first name", "ok" }, "id = 2", SQL.CommandType._UPDATE), conn));
			Assert.Equal("Bo", Scalar(conn, "SELECT [first name] FROM p WHERE id = 2 AND ok = 0"));
			Assert.Equal("O'Brien", Scalar(conn, SQL.SQL_Builder("p", null, new ArrayList { "`first name`", 3 }, "where ok = 1", SQL.CommandType._SELECT)));
			// Fewer values than columns (1 against 2) gives an empty string instead of a
			// statement.
			Assert.Equal("", SQL.SQL_Builder("p", new ArrayList { 1 }, new ArrayList { "id", "ok" }, "", SQL.CommandType._INSERT));
			// FormatValueForSQL gives each literal on its own: a number with a decimal point, a
			// quoted and escaped string, and NULL for DBNull.
			Assert.Equal("", SQL.Execute("INSERT INTO p VALUES (" + SQL.FormatValueForSQL(3.5) + ", " + SQL.FormatValueForSQL("x'y") + ", " + SQL.FormatValueForSQL(DBNull.Value) + ")", conn));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		// Runs after the culture is restored and confirms that the row stored under de-DE has id
		// 3.5 and a NULL ok.
		Assert.Equal("x'y", Scalar(conn, "SELECT [first name] FROM p WHERE id = 3.5 AND ok IS NULL"));
		// TrimR cuts the given count of characters from the end: "ab" minus 2 is "". A string
		// shorter than the count comes back unchanged.
		Assert.Equal("", Text.TrimR("ab", 2));
		Assert.Equal("a", Text.TrimR("a", 2));
	}

	[Fact]
	public void CreateSQLiteMakesTheChosenFile()
	{
		string file = TempFile(".db");
		Dialog.Answer("Save", file);
		// The saved path comes back as a ready connection string, and the file exists at once.
		Assert.Equal("Data Source=" + file, SQL.CreateSQLite());
		Assert.True(File.Exists(file));
		Dialog.Answer("Cancel");
		Assert.Equal("", SQL.CreateSQLite());
	}

	[Fact]
	public void SchemaIsRead()
	{
		string conn = NewDb("CREATE TABLE b (x TEXT, y INTEGER)", "CREATE TABLE a (z REAL)");
		// Table b was created first but is listed after a, so the names come back sorted. Columns
		// keep their declared order.
		Assert.Equal(new ArrayList { "a", "b" }, SQL.GetTables(conn));
		Assert.Equal(new[] { "x", "y" }, SQL.GetColumns("b", conn).Cast<DataColumn>().Select(c => c.ColumnName));
	}

	[Fact]
	public void DropTableRemovesIt()
	{
		string conn = NewDb("CREATE TABLE a (x)", "CREATE TABLE b (y)");
		SQL.DropTable("a", new DBconnection { conn1 = conn });
		Assert.Equal(new ArrayList { "b" }, SQL.GetTables(conn));
	}

	[Fact]
	public void DeleteColumnKeepsRowsAndOtherColumns()
	{
		string conn = NewDb("CREATE TABLE t (id INTEGER, [full name] TEXT, score REAL)", "INSERT INTO t VALUES (1, 'a', 1.5), (2, 'b', 2.5)");
		// DeleteColumn returns statement text, which is then run. For a missing table it returns
		// the error text instead.
		Assert.Equal("", SQL.Execute(SQL.DeleteColumn("t", "score", conn), conn));
		Assert.Equal(new[] { "id", "full name" }, SQL.GetColumns("t", conn).Cast<DataColumn>().Select(c => c.ColumnName));
		Assert.Equal("a,b", Scalar(conn, "SELECT group_concat([full name]) FROM t ORDER BY id"));
		// The remaining columns keep their declared types, and both rows survive the rebuild.
		Assert.Equal("INTEGER", Scalar(conn, "SELECT type FROM pragma_table_info('t') WHERE name = 'id'"));
		Assert.Contains("no such table", SQL.DeleteColumn("missing", "x", conn));
		Assert.Equal("BOOLEAN", SQL.Convert2SQLiteDatatype(new DataColumn("b", typeof(bool))));
		Assert.Equal("REAL", SQL.Convert2SQLiteDatatype(new DataColumn("d", typeof(decimal))));
		// Types with no mapping, such as DateTime, give "".
		Assert.Equal("", SQL.Convert2SQLiteDatatype(new DataColumn("w", typeof(DateTime))));
	}

	[Fact]
	public void SelectedTablesAreJoined()
	{
		string conn = NewDb("CREATE TABLE a (x)", "CREATE TABLE b (y)", "CREATE TABLE c (z)");
		ListView list = new ListView();
		list.CreateControl();
		foreach (string table in new[] { "a", "b", "c" })
			list.Items.Add(table).Selected = true;
		// Each extra table wraps the expression so far in parentheses, so three tables give three
		// opening parentheses. OUTER is written as LEFT OUTER JOIN.
		Assert.Equal("(((a) INNER JOIN b) INNER JOIN c)", SQL.jointables(list.SelectedItems, SQL.Joins.INNER));
		Assert.Equal("(((a) LEFT OUTER JOIN b) LEFT OUTER JOIN c)", SQL.jointables(list.SelectedItems, SQL.Joins.OUTER));
		foreach (SQL.Joins join in Enum.GetValues(typeof(SQL.Joins)))
			Assert.Equal("", SQL.Execute("SELECT * FROM " + SQL.jointables(list.SelectedItems, join), conn));
		list.Items[1].Selected = list.Items[2].Selected = false;
		// A single selected table is returned bare, with no parentheses.
		Assert.Equal("a", SQL.jointables(list.SelectedItems, SQL.Joins.CROSS));
	}

	[Fact]
	public void HighlightingColoursKeywordsQuotesAndNames()
	{
		string settings = Application.StartupPath + "\\SQLiteEditor.xml";
		// Deleting the settings file first makes LoadXMLSettingsFile start from the default
		// colours.
		File.Delete(settings);
		try
		{
			IO.LoadXMLSettingsFile();
			RichTextBox box = new RichTextBox { Text = "select 'from' from [my table]" };
			new SQL().contexthighlighting(ref box);
			Func<int, Color> colour = i => { box.Select(i, 1); return box.SelectionColor; };
			// In "select 'from' from [my table]", index 0 is the keyword, 8 is inside the quotes,
			// 14 is the second from and 20 is inside the brackets. The quoted "from" is green and
			// not bold, so quotes take precedence over keywords.
			Assert.Equal(Color.Blue, colour(0));
			Assert.True(box.SelectionFont.Bold);
			Assert.Equal(Color.Green, colour(8));
			Assert.False(box.SelectionFont.Bold);
			Assert.Equal(Color.Blue, colour(14));
			Assert.Equal(Color.Red, colour(20));
		}
		finally
		{
			File.Delete(settings);
		}
	}
}
