/*
 * Tests command history, CSV and XML export, grid find/replace, the file pickers and stream
 * copying, all on real WinForms objects. Dialog.Answer is always called before the call that opens
 * a modal dialog, because its timer answers that dialog once it appears. Grid builds the small
 * in-memory tables that the CSV and find/replace tests share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Xunit;

public class FormTests
{
	[Fact]
	public void HistoryBrowsesBackAndForth()
	{
		commandhistory history = new commandhistory();
		Assert.Equal("", history.getlast());
		// 51 adds on a history that keeps 50: c1 is dropped, so going back 60 times stops at c2.
		// Going forward stops at c51 and does not wrap.
		for (int i = 1; i <= 51; i++)
			history.add("c" + i);
		Assert.Equal("c50", history.getlast());
		Assert.Equal("c49", history.getlast());
		Assert.Equal("c50", history.getnext());
		Assert.Equal("c51", history.getnext());
		Assert.Equal("c51", history.getnext());
		string oldest = "";
		for (int i = 0; i < 60; i++)
			oldest = history.getlast();
		Assert.Equal("c2", oldest);
	}

	static DataGridView Grid(params object[][] rows)
	{
		// AllowUserToAddRows is false so the blank new-row placeholder does not show up as an
		// extra exported or searched row.
		DataGridView grid = new DataGridView { AllowUserToAddRows = false };
		grid.Columns.Add("name", "name");
		grid.Columns.Add("n", "n");
		foreach (object[] row in rows)
			grid.Rows.Add(row);
		return grid;
	}

	[Fact]
	public void GridIsExportedToCSV()
	{
		string file = SQLTests.TempFile(".csv");
		Assert.Equal("", new export().csv(Grid(new object[] { "a,\"b\"", 3 }, new object[] { null, "" }), file));
		// A field with a comma or quotes is wrapped in quotes, with inner quotes doubled: a,"b"
		// becomes "a,""b""". A null cell and an empty cell both come out empty, giving ",".
		Assert.Equal(new[] { "name,n", "\"a,\"\"b\"\"\",3", "," }, File.ReadAllLines(file));
		// On failure csv returns a message rather than throwing; "" means success.
		Assert.NotEqual("", new export().csv(Grid(), "/missing/folder/x.csv"));
	}

	[Fact]
	public void TableIsExportedToXMLAppendingOnlyWhenAsked()
	{
		string file = SQLTests.TempFile(".xml");
		DataTable t = new DataTable("t");
		t.Columns.Add("a");
		t.Rows.Add("1");
		DataTable u = t.Clone();
		u.TableName = "u";
		u.Rows.Add("2");
		// The file does not exist yet, so this first write needs no dialog answer.
		new export().xml(t, file);
		Dialog.Answer("Yes");
		new export().xml(u, file);
		t.Rows.Add("3");
		Dialog.Answer("Yes");
		new export().xml(t, file);
		Dialog.Answer("No");
		new export().xml(new DataTable("v"), file);
		DataSet read = new DataSet();
		read.ReadXml(file);
		// After the two "Yes" writes the file holds u, then t. t has 2 rows, not 1 + 2, so
		// rewriting a table already in the file replaces it rather than adding a copy. The "No"
		// answer keeps v out.
		Assert.Equal(new[] { "u", "t" }, new[] { read.Tables[0].TableName, read.Tables[1].TableName });
		Assert.Equal(2, read.Tables.Count);
		Assert.Equal(2, read.Tables["t"].Rows.Count);
		Assert.Equal("2", read.Tables["u"].Rows[0]["a"]);
	}

	[Fact]
	public void DatabaseTablesAreExportedToOneXMLFile()
	{
		string conn = SQLTests.NewDb("CREATE TABLE a (x)", "CREATE TABLE b (y)", "INSERT INTO a VALUES ('1'), ('2')", "INSERT INTO b VALUES ('3')");
		string file = SQLTests.TempFile(".xml");
		new export().xml(new List<string> { "a", "b" }, file, new DBconnection { conn1 = conn });
		DataSet read = new DataSet();
		read.ReadXml(file);
		Assert.Equal(2, read.Tables["a"].Rows.Count);
		Assert.Equal("3", read.Tables["b"].Rows[0]["y"]);
	}

	[Fact]
	public void FindAndReplaceSelectsAndReplacesMatches()
	{
		DataGridView grid = Grid(new object[] { "ABC x", 5 }, new object[] { "none", "abc" });
		// The regex matches "ABC" without regard to case and replaces only the matched part. The
		// numeric cell 5 is neither changed nor selected.
		controls.FindandReplace(ref grid, controls._FindReplaceMethod.RegularExpression, "a.c", "Z");
		Assert.Equal(new object[] { "Z x", 5, "none", "Z" }, new[] { grid[0, 0].Value, grid[1, 0].Value, grid[0, 1].Value, grid[1, 1].Value });
		Assert.Equal(new[] { true, false, false, true }, new[] { grid[0, 0].Selected, grid[1, 0].Selected, grid[0, 1].Selected, grid[1, 1].Selected });
		// Plain text search is case-sensitive: "z" does not match "Z".
		controls.FindandReplace(ref grid, controls._FindReplaceMethod.TextSearch, "z", "y");
		Assert.Equal("Z x", grid[0, 0].Value);
		controls.FindandReplace(ref grid, controls._FindReplaceMethod.TextSearch, "x", "y");
		Assert.Equal("Z y", grid[0, 0].Value);
		// The earlier selection of cell [1,1] is cleared; only cells matched by the latest search
		// stay selected.
		Assert.Equal(new[] { true, false }, new[] { grid[0, 0].Selected, grid[1, 1].Selected });
	}

	[Fact]
	public void FileIsPickedByType()
	{
		string file = SQLTests.TempFile(".xml");
		File.WriteAllText(file, "<a/>");
		Dialog.Answer("Open", file);
		Assert.Equal(file, IO.OpenFile(IO._FileType._XML));
		// Dialog.Filter holds the file-type box text captured just before the button was clicked.
		Assert.Equal("XML files (*.xml)", Dialog.Filter);
		Dialog.Answer("Cancel");
		// Cancelling the save dialog yields "" instead of a path.
		Assert.Equal("", IO.SaveFile(IO._FileType.CSV));
		Assert.Equal("CSV files (*.csv)", Dialog.Filter);
	}

	[Fact]
	public void StreamIsCopied()
	{
		byte[] data = new byte[1000];
		// The byte cast wraps i, so the 1000 bytes cycle through 0 to 255.
		for (int i = 0; i < data.Length; i++)
			data[i] = (byte)i;
		MemoryStream dest = new MemoryStream();
		IO.copyStream(new MemoryStream(data), dest);
		// MemoryStream.ToArray still works after the stream is closed, so this checks the copy
		// even though dest has been disposed.
		Assert.Equal(data, dest.ToArray());
		// Reusing dest as a source throws, showing that copyStream leaves the destination closed.
		Assert.Throws<ObjectDisposedException>(() => IO.copyStream(dest, new MemoryStream()));
	}
}
