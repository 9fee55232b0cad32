public class commandhistory
{
	System.Collections.ArrayList commands = new System.Collections.ArrayList();
	int current = 0;
	/// <summary>
	/// Holds at most 50 entries, the newest at index 0: when a 51st is added, the oldest is
	/// removed. Each add resets the browse position to index 0.
	/// </summary>
	public void add(string command)
	{
		commands.Insert(0, command);
		if (commands.Count > 50)
			commands.RemoveAt(50);
		current = 0;
	}
	public commandhistory()
	{
	}

	public string getlast()
	{
		// Stops at the last index and then keeps returning that entry; an empty history returns
		// "".
		if (current < commands.Count - 1)
			current++;
		else if (commands.Count == 0)
			return "";
		return commands[current].ToString();
	}

	public string getnext()
	{
		if (current > 0)
			current--;
		else if (commands.Count == 0)
			return "";
		return commands[current].ToString();
	}
}
