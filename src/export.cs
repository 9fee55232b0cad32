/*
 * Writes grid data to CSV and DataTables to XML. The csv method writes a header of column names
 * and then one line per grid row, using csvCellFormat for text. It returns an empty string on
 * success or the error message on failure. One xml overload adds a single table to a file after
 * the user agrees, replacing any table with the same name. The other fills one table per name from
 * the database and writes them all together.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Data;
using System.IO;

public class export
{

	public string csv(DataGridView DGV, string filename)
	{
		StreamWriter writer = null;
		try
		{
			writer = new StreamWriter(filename);
			string oneline = "";
			foreach (DataGridViewColumn column in DGV.Columns)
			{
				// Trailing commas are removed later with TrimR(oneline, 1).
				oneline = oneline + csvCellFormat(column.Name) + ",";
			}
			writer.WriteLine(Text.TrimR(oneline, 1));
			foreach (DataGridViewRow row in DGV.Rows)
			{
				oneline = "";
				foreach (DataGridViewColumn column in DGV.Columns)
				{
					try
					{
						// Non-string values go out without CSV quoting; a null cell is written empty.
						if (row.Cells[column.Name].Value is string)
							oneline = oneline + csvCellFormat(row.Cells[column.Name].Value.ToString()) + ",";
						else
							oneline = oneline + Convert.ToString(row.Cells[column.Name].Value) + ",";
					}
					catch (Exception) { }

				}
				writer.WriteLine(Text.TrimR(oneline, 1));
			}
			writer.Close();
			return string.Empty;
		}
		catch (Exception e)
		{
			if (writer != null)
				writer.Close();
			return e.Message;
		}
	}

	public string csvCellFormat(string input)
	{
		// A field containing a comma, a quote or a line break is wrapped in quotes, with inner
		// quotes doubled. For example, a"b,c becomes "a""b,c".
		if (Regex.IsMatch(input, @"[,""\r\n]"))
		{
			input = input.Replace(@"""", @"""""");
			input = @"""" + input + @"""";
		}
		return input;
	}

	public void xml(DataTable dt, string filepath)
	{
		try
		{
			DataSet dset = new DataSet();
			if (File.Exists(filepath))
			{
				// Answering No leaves the existing file untouched.
				if (MessageBox.Show("This file already exists, do you want to append, and overwrite tables if they already exist?", "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
					return;
				dset.ReadXml(filepath);
				if (dset.Tables.Contains(dt.TableName))
					dset.Tables.Remove(dt.TableName);
			}
			// A copy is added because a DataTable can belong to only one DataSet, and dt may
			// already have one.
			dset.Tables.Add(dt.Copy());
			dset.WriteXml(filepath);
		}
		catch (Exception e)
		{
			MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK);
		}
	}

	public void xml(List<string> tables, string filename, DBconnection db)
	{
		SQLiteDataAdapter dapt;
		DataSet dset = new DataSet();
		try
		{
			foreach (string table in tables)
			{
				dapt = new SQLiteDataAdapter(string.Format("SELECT * FROM {0}", table), db.conn1);
				// Filling with the table name makes it the DataTable name, which also becomes its
				// element name in the XML.
				dapt.Fill(dset, table);
			}
			// An empty list of tables writes no file at all.
			if (dset.Tables.Count > 0)
				dset.WriteXml(filename);
		}
		catch (Exception e)
		{
			MessageBox.Show(e.Message, "Error");
		}
	}
}
