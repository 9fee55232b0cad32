/*
 * Builds SQL text and runs it against SQLite databases given by a connection string. The Execute
 * overloads each open their own connection and report failure as a returned message or count
 * instead of throwing. SQL_Builder and FormatValueForSQL build statements by joining strings,
 * quoting string values and putting brackets around names that contain spaces. DeleteColumn uses
 * GetColumns and Convert2SQLiteDatatype to produce a script that rebuilds a table without one
 * column. The instance part loads keywords from the settings XML for contexthighlighting, which
 * colours a RichTextBox in place.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

public class SQL
{
	/// <summary>
	/// Each keyword is compared against an upper-cased piece of text, so entries only match if they
	/// are stored in upper case.
	/// </summary>
	ArrayList keywords = new ArrayList();

	public enum Joins
	{
		INNER,
		OUTER,
		CROSS
	}

	public SQL()
	{
		DataSet dtst = new DataSet();
		// Without the settings file the keyword list stays empty, and highlighting then only
		// colours quoted text.
		if (!File.Exists(Application.StartupPath + "\\SQLiteEditor.xml"))
			return;
		dtst.ReadXml(Application.StartupPath + "\\SQLiteEditor.xml");
		// The XML must hold a table named Highlights with a Highlight column. Otherwise the
		// indexer returns null and this line throws.
		foreach (DataRow dr in dtst.Tables["Highlights"].Rows)
			keywords.Add(dr["Highlight"].ToString());
	}

	/// <summary>
	/// Returns an empty string on success and the exception message on failure. The finally block
	/// closes the connection on both paths.
	/// </summary>
	public static string Execute(string SQLcommand, string connectionstring)
	{
		SQLiteConnection conn = new SQLiteConnection(connectionstring);
		SQLiteCommand comm = new SQLiteCommand(SQLcommand, conn);
		try
		{
			conn.Open();
			comm.ExecuteNonQuery();
			return string.Empty;
		}
		catch (Exception ex)
		{
			return ex.Message;
		}
		finally
		{
			conn.Close();
		}
	}

	/// <summary>
	/// One connection and one command object are reused for the whole list, and entries that are
	/// not strings are skipped. Each failing command adds one to the count and the loop goes on, so
	/// 0 means every string ran. A failure to open the connection adds just one, however many
	/// commands were given.
	/// </summary>
	public static int Execute(ArrayList commands, string connectionstring)
	{
		SQLiteConnection conn = new SQLiteConnection(connectionstring);
		SQLiteCommand comm = new SQLiteCommand("", conn);
		int failed = 0;
		try
		{
			conn.Open();
			foreach (object command in commands)
			{
				if (command is string)
					try
					{
						comm.CommandText = command.ToString();
						comm.ExecuteNonQuery();
					}
					catch { failed++; };
			}
			conn.Close();
		}
		catch { failed++; }
		return failed;
	}

	public static string DropTable(string table, DBconnection db)
	{
		// The table name is inserted as given, so a name with spaces must already carry its
		// brackets.
		return SQL.Execute(string.Format("DROP TABLE {0}", table), db.conn1);
	}

	public enum CommandType { _UPDATE, _INSERT, _SELECT, _CreateTable };

	public static string SQL_Builder(string table, ArrayList values, ArrayList columns, string where, CommandType commandtype)
	{
		string command = "";
		// where must not be null, or Regex.IsMatch throws. "where id=1" becomes " where id=1" and
		// "id=1" becomes " WHERE id=1", while an empty string stays empty.
		if (Regex.IsMatch(where, @"^\s?where\s", RegexOptions.IgnoreCase))
		{
			if (!where.Substring(0, 1).Contains(" "))
				where = " " + where;
		}
		else if (!string.IsNullOrEmpty(where))
			where = " WHERE " + where;
		switch (commandtype)
		{
			case CommandType._INSERT:
				// If the two lists differ in length, an empty string is returned instead of a
				// statement.
				if (values.Count != columns.Count)
					return string.Empty;
				string cols = "(";
				string vals = "(";
				for (int i = 0; i < columns.Count; i++)
				{
					// Column names containing a space, not yet in brackets or back quotes, are
					// wrapped in brackets, and the list entry
					// is replaced in place, so the caller's list is changed.
					if (columns[i].ToString().Contains(" "))
						if (!columns[i].ToString().Contains("[") && !columns[i].ToString().Contains("`"))
							columns[i] = "[" + columns[i] + "]";
					cols = cols + columns[i].ToString() + ", ";
					// Strings are quoted with embedded quotes doubled (O'Brien becomes
					// 'O''Brien'), DBNull becomes NULL, bools become 1 or 0, and anything else is
					// written with ToString() in the invariant culture, so numbers keep a decimal point.
					if (values[i] is string)
						vals += string.Format("'{0}', ", values[i].ToString().Replace("'", "''"));
					else if (values[i] is DBNull)
						vals += "NULL, ";
					else if (values[i] is bool)
					{
						if (Convert.ToBoolean(values[i]))
							vals += "1, ";
						else
							vals += "0, ";
					}
					else
						vals = vals + Convert.ToString(values[i], CultureInfo.InvariantCulture) + ", ";

				}
				// TrimR removes the trailing ", ", so "(a, b, " becomes "(a, b)". With no columns,
				// "(" is shorter than 2 characters and stays, which gives "()".
				cols = Text.TrimR(cols, 2) + ")";
				vals = Text.TrimR(vals, 2) + ")";
				// For table t, columns a and "my col", and values "x" and 2, the result is INSERT
				// INTO t (a, [my col]) VALUES ('x', 2);
				command = "INSERT INTO " + table + " " + cols + " VALUES " + vals + ";";
				break;
			case CommandType._UPDATE:
				if (values.Count != columns.Count)
					return string.Empty;
				string setstuff = "";
				for (int i = 0; i < columns.Count; i++)
				{
					if (columns[i].ToString().Contains(" "))
						if (!columns[i].ToString().Contains("[") && !columns[i].ToString().Contains("`"))
							columns[i] = "[" + columns[i] + "]";
					if (values[i] is string)
						setstuff += columns[i].ToString() + " = '" + values[i].ToString().Replace("'", "''") + "', ";
					else if (values[i] is DBNull)
						setstuff += columns[i].ToString() + " = NULL, ";
					else if (values[i] is bool)
					{
						if (Convert.ToBoolean(values[i]))
							setstuff += columns[i].ToString() + " = 1, ";
						else
							setstuff += columns[i].ToString() + " = 0, ";
					}
					else
						setstuff += columns[i].ToString() + " = " + Convert.ToString(values[i], CultureInfo.InvariantCulture) + ", ";
				}
				setstuff = Text.TrimR(setstuff, 2);
				// With an empty where, the statement has no WHERE clause and applies to every row
				// of the table.
				command = "UPDATE " + table + " SET " + setstuff + where + ";";
				break;
			case CommandType._SELECT:
				command = "SELECT ";
				// Entries that are not strings are skipped, and values is not read for SELECT. No
				// semicolon is appended.
				foreach (object column in columns)
					if (column is string)
					{
						if (column.ToString().Contains(" ") && (!column.ToString().Contains("[") && !column.ToString().Contains("`")))
							command += "[" + column.ToString() + "], ";
						else
							command += column.ToString() + ", ";
					}
				command = Text.TrimR(command, 2) + " FROM " + table + where;
				break;
			case CommandType._CreateTable:
				if (values.Count != columns.Count)
					return string.Empty;
				command = string.Format("CREATE TABLE {0} (", table);
				for (int i = 0; i < columns.Count; i++)
				{
					// Each values[i] here is a type text such as INTEGER, not data, for example
					// "id INTEGER". Names with a space get the same brackets as in INSERT.
					if (columns[i].ToString().Contains(" ") && !columns[i].ToString().Contains("[") && !columns[i].ToString().Contains("`"))
						command += "[" + columns[i] + "] " + values[i];
					else
						command += columns[i] + " " + values[i];
					// Definitions are joined by a comma with no space, and the last one closes the
					// parenthesis. For example: CREATE TABLE t (id INTEGER,name TEXT).
					if (i != columns.Count - 1)
						command += ",";
					else
						command += ")";
				}
				break;
		}
		return command;
	}

	/// <summary>
	/// Uses the same quoting rules as SQL_Builder for a single value.
	/// </summary>
	public static string FormatValueForSQL(object value)
	{
		if (value is string)
			return "'" + value.ToString().Replace("'", "''") + "'";
		if (value is DBNull)
			return "NULL";
		if (value is bool)
		{
			if (Convert.ToBoolean(value))
				return "1";
			return "0";
		}
		// Formatting with the invariant culture writes 1.5 as "1.5" in every locale.
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	public static string CreateSQLite()
	{
		try
		{
			// Any exception from the dialog or from file creation leads to an empty string in
			// place of a connection string.
			string filename = IO.SaveFile(IO._FileType._SQLite);
			SQLiteConnection.CreateFile(filename);
			return "Data Source=" + filename;
		}
		catch { return string.Empty; }
	}

	public static DataColumnCollection GetColumns(string Table, string ConnectionString)
	{
		DataTable dtb = new DataTable();
		// LIMIT 1 reads at most one row, because only the column collection is returned.
		SQLiteDataAdapter dapt = new SQLiteDataAdapter("SELECT * FROM " + Table + " LIMIT 1", ConnectionString);
		dapt.Fill(dtb);
		return dtb.Columns;
	}

	public static ArrayList GetTables(string connectionstring)
	{
		ArrayList list = new ArrayList();
		DataTable dtb = new DataTable();
		// sqlite_master lists every schema object. The type filter leaves out indexes, views and
		// triggers, and the result is sorted by name.
		SQLiteDataAdapter dapt = new SQLiteDataAdapter(@"SELECT name FROM sqlite_master WHERE type='table' ORDER BY name;", connectionstring);
		dapt.Fill(dtb);
		foreach (DataRow row in dtb.Rows)
			list.Add(row["name"].ToString());
		return list;
	}

	public static string Convert2SQLiteDatatype(DataColumn column)
	{
		// The full .NET type name is lower-cased, so "int" matches Int16, Int32, Int64 and the
		// unsigned types. For example, System.Int64 gives INTEGER. Types such as DateTime return
		// "", and DeleteColumn then writes that column with no type.
		string typeTranslated = column.DataType.ToString().ToLower();
		if (typeTranslated == "system.string")
			return "TEXT";
		else if (typeTranslated.Contains("int"))
			return "INTEGER";
		else if (typeTranslated == "system.double" || typeTranslated == "system.single" || typeTranslated == "system.decimal")
			return "REAL";
		else if (typeTranslated == "system.boolean")
			return "BOOLEAN";
		else
			return "";
	}

	public static string DeleteColumn(string tablename, string columnname, string connectionstring)
	{
		string sql;
		try
		{
			DataColumnCollection cols = SQL.GetColumns(tablename, connectionstring);
			string columndefinitions = "";
			string columnnames = "";
			foreach (DataColumn dc in cols)
			{
				// The comparison is exact and case-sensitive, so a name with different casing is
				// kept.
				if (dc.ColumnName != columnname)
				{
					if (string.IsNullOrEmpty(Convert2SQLiteDatatype(dc)))
						columndefinitions = columndefinitions + "[" + dc.ColumnName + "], ";
					else
						columndefinitions += "[" + dc.ColumnName + "] " + Convert2SQLiteDatatype(dc) + ", ";
					columnnames = columnnames + "[" + dc.ColumnName + "], ";
				}
			}
			columnnames = Text.TrimR(columnnames, 2);
			columndefinitions = Text.TrimR(columndefinitions, 2);
			// The script copies the remaining columns into temporary table bk1, drops the
			// original, recreates it with name and type only, copies the rows back and drops bk1,
			// all inside one transaction. The script is only returned; the caller has to run it.
			sql = string.Format("BEGIN TRANSACTION;{3}CREATE TEMPORARY TABLE bk1({0});{3}INSERT INTO bk1 SELECT {0} FROM {1};{3}DROP TABLE {1};{3}CREATE TABLE {1}({2});{3}INSERT INTO {1} SELECT {0} FROM bk1;{3}DROP TABLE bk1; COMMIT;", columnnames, tablename, columndefinitions, Environment.NewLine);
		}
		catch (Exception e)
		{
			// A failure, such as a missing table, returns the exception message in place of the
			// script.
			sql = e.Message;
		}
		return sql;
	}

	public static string jointables(ListView.SelectedListViewItemCollection tables, Joins type)
	{
		string joinedtables = "";
		// A single table is returned bare, without parentheses or a join.
		if (tables.Count == 1)
			return tables[0].Text;
		foreach (ListViewItem table in tables)
		{
			// One "(" is written per table, and each table name closes one. For a, b and c with
			// INNER this gives "(((a) INNER JOIN b) INNER JOIN c)", and no ON clause is written.
			joinedtables += "(";
		}
		// SQLite refuses a bare OUTER JOIN, so OUTER is written as LEFT OUTER.
		string join = type == Joins.OUTER ? "LEFT OUTER" : type.ToString();
		joinedtables += tables[0].Text + ")";
		for (int i = 1; i < tables.Count; i++)
			joinedtables += " " + join + " JOIN " + tables[i].Text + ")";
		return joinedtables;
	}

	public void contexthighlighting(ref RichTextBox txtbx)
	{
		int oldselectionstart = txtbx.SelectionStart;
		int oldselectionlength = txtbx.SelectionLength;
		// The capture group makes Regex.Split keep each delimiter as its own piece. The piece
		// lengths then add up along the text, which lets currentindex track where each piece
		// starts.
		Regex r = new Regex(@"([\s\(\);,'\[\]`])");
		string[] textbits = r.Split(txtbx.Text.ToLower());
		int currentindex = 0;
		Font f = new Font(txtbx.Font.FontFamily, txtbx.Font.Size, FontStyle.Bold);
		bool insidequotes = false;
		Color quotecolour = System.Drawing.Color.Black;
		foreach (string bit in textbits)
		{
			txtbx.SelectionStart = currentindex;
			txtbx.SelectionLength = bit.Length;
			txtbx.SelectionFont = txtbx.Font;
			// Every quote, backtick or bracket flips the quoted state. The opening delimiter takes
			// the quoted colour (green for ', red for the others), and the closing one flips back
			// to black.
			if (Regex.IsMatch(bit, @"[`'\[\]]"))
			{
				insidequotes = !insidequotes;
				if (!insidequotes)
					quotecolour = System.Drawing.Color.Black;
				else if (bit == "'")
					quotecolour = System.Drawing.Color.Green;
				else if (bit == "`" || bit == "[" || bit == "]")
					quotecolour = System.Drawing.Color.Red;
			}
			txtbx.SelectionColor = quotecolour;
			// A piece is highlighted only if it is longer than one character, outside quotes and
			// listed as a keyword. For example, "select" is checked as "SELECT" and drawn in blue
			// bold.
			if (bit.Length > 1 && !insidequotes && keywords.Contains(bit.ToUpper()))
			{
				txtbx.SelectionColor = System.Drawing.Color.Blue;
				txtbx.SelectionFont = f;
			}
			currentindex = currentindex + bit.Length;
		}
		// The default style is reset before the old selection comes back, so typing continues in
		// plain black at the caret.
		txtbx.SelectionFont = txtbx.Font;
		txtbx.SelectionColor = System.Drawing.Color.Black;
		txtbx.SelectionStart = oldselectionstart;
		txtbx.SelectionLength = oldselectionlength;
	}
}
