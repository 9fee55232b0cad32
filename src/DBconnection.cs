/// <summary>
/// Holds a connection string, shared by reference with the SQL and export helpers.
/// </summary>
public class DBconnection
{
	public string conn1;
}
