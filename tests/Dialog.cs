using System;
using System.Windows.Forms;

// Answers the next Mono dialog (a form in Application.OpenForms) from a timer started before the call.
static class Dialog
{
	public static string Filter;

	// Clicks the button labelled button; a file dialog first gets file in its empty "File name" box.
	public static void Answer(string button, string file = null)
	{
		Filter = null;
		Timer timer = new Timer { Interval = 100 };
		timer.Tick += (s, e) =>
		{
			foreach (Form form in Application.OpenForms)
			{
				Button b = (Button)Find(form, c => c is Button && c.Text == button);
				if (b == null)
					continue;
				timer.Stop();
				ComboBox types = (ComboBox)Find(form, c => c is ComboBox && c.Text.Contains("("));
				if (types != null)
					Filter = types.Text;
				if (file != null)
					Find(form, c => c is ComboBox && c.Text == "").Text = file;
				b.PerformClick();
				return;
			}
		};
		timer.Start();
	}

	static Control Find(Control parent, Func<Control, bool> match)
	{
		foreach (Control c in parent.Controls)
		{
			if (match(c))
				return c;
			Control inner = Find(c, match);
			if (inner != null)
				return inner;
		}
		return null;
	}
}
