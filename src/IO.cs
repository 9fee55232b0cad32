/*
 * Shows Windows Forms open and save dialogs and handles small file tasks. The filter for each
 * dialog is picked by the integer value of a _FileType member, so _FileType, FileTypes and
 * FileExtensions must stay in the same order. LoadXMLSettingsFile writes the embedded settings
 * resource next to the executable, but only when that file is absent. The SQL constructor later
 * reads keywords from that same file.
 */
using System;
using System.IO;
using System.Windows.Forms;

public class IO
{
    public IO()
    {

    }

    public enum _FileType
    {
        _Text, _Excel, _Access, _PDF, _XML, _SQLite, CSV
    };

    /// <summary>
    /// Each entry is a dialog filter made of "description|pattern" pairs. For example, _SQLite has
    /// value 5 and so selects the "SQLite files (*.db)|*.db" entry.
    /// </summary>
    public static string[] FileTypes = new string[]{"Text files (*.txt)|*.txt|All files|*.*",
                                  "Excel files (*.xlsx)|*.xlsx|All files|*.*",
                                  "Access files (*.mdb)|*.mdb",
                                  "PDF files (*.pdf)|*.pdf",
                                  "XML files (*.xml)|*.xml",
                                  "SQLite files (*.db)|*.db",
                                  "CSV files (*.csv)|*.csv"
                                  };
    /// <summary>
    /// Extensions are written without the dot and follow the same order as _FileType.
    /// </summary>
    public static string[] FileExtensions = new string[] { "txt", "xlsx", "mdb", "pdf", "xml", "db", "csv" };

    public static string OpenFile(_FileType FileType)
    {

        OpenFileDialog open = new OpenFileDialog();
        // Convert.ToInt32 turns the enum into its position. A value outside 0 to 6 would throw
        // IndexOutOfRangeException here.
        open.Filter = FileTypes[Convert.ToInt32(FileType)];
        // A cancelled dialog gives an empty string rather than null, so callers test for empty.
        if (open.ShowDialog() == DialogResult.OK)
            return open.FileName;
        else
            return string.Empty;

    }

    public static string SaveFile(_FileType FileType)
    {
        SaveFileDialog save = new SaveFileDialog();
        save.Filter = FileTypes[Convert.ToInt32(FileType)];
        if (save.ShowDialog() == DialogResult.OK)
            return save.FileName;
        else
            return string.Empty;
    }

    public static void LoadXMLSettingsFile()
    {
        // An existing settings file is never overwritten, so any edits made to it are kept.
        if (!File.Exists(Application.StartupPath + "\\SQLiteEditor.xml"))
        {
            try
            {
                StreamWriter writer = new StreamWriter(Application.StartupPath + "\\SQLiteEditor.xml");
                writer.Write(SQLite_Editor.Properties.Resources.SQLiteEditor);
                writer.Close();
            }
            catch (Exception e)
            {
                // A write failure is only shown to the user and is not passed on, so startup
                // continues.
                MessageBox.Show(e.Message);
            }
        }
    }

    /// <summary>
    /// Copies 256 bytes per read until Read returns 0, then closes both streams. Any exception
    /// reaches the caller, and on that path neither stream is closed.
    /// </summary>
    public static void copyStream(Stream source, Stream dest)
    {
        int buffSize = 256;
        byte[] buffer = new byte[buffSize];
        int bytesRead = source.Read(buffer, 0, buffSize);
        while (bytesRead > 0)
        {
            // Read can return fewer than 256 bytes, so only bytesRead bytes are written on each
            // pass.
            dest.Write(buffer, 0, bytesRead);
            bytesRead = source.Read(buffer, 0, buffSize);
        }
        dest.Close(); source.Close();
    }
}
