/*
 * Finds text or a regular expression in every string cell of a DataGridView and replaces it. The
 * selection is cleared first, then each cell that matches is selected. The text search is
 * case-sensitive, while the regex search ignores case and allows group references such as $1 in
 * the replacement.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

public class controls
{

	public enum _FindReplaceMethod { RegularExpression, TextSearch };

	public static void FindandReplace(ref DataGridView DGV, _FindReplaceMethod FindReplaceMethod, string find, string replace)
	{
		DGV.ClearSelection();
		foreach (DataGridViewRow row in DGV.Rows)
		{
			foreach (DataGridViewColumn col in DGV.Columns)
			{
				switch (FindReplaceMethod)
				{
					case _FindReplaceMethod.TextSearch:
						if (row.Cells[col.Name].Value is string)
						{
							if (row.Cells[col.Name].Value.ToString().Contains(find))
								row.Cells[col.Name].Selected = true;
							// The replacement is assigned to every string cell, including cells
							// where nothing matched. An empty find string makes string.Replace
							// throw.
							row.Cells[col.Name].Value = row.Cells[col.Name].Value.ToString().Replace(find, replace);
						}
						break;
					case _FindReplaceMethod.RegularExpression:
						if (row.Cells[col.Name].Value is string)
						{
							if (Regex.IsMatch(row.Cells[col.Name].Value.ToString(), find, RegexOptions.IgnoreCase))
								row.Cells[col.Name].Selected = true;
							row.Cells[col.Name].Value = Regex.Replace(row.Cells[col.Name].Value.ToString(), find, replace, RegexOptions.IgnoreCase);
						}
						break;
				}
			}
		}
	}
}
