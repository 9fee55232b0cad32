public class Text
{
	public Text()
	{
	}

	public static string TrimR(string text, int NumofCharacters)
	{
		// When asked to cut more characters than the string holds, the text comes back unchanged.
		if (NumofCharacters <= text.Length)
			return text.Substring(0, text.Length - NumofCharacters);
		return text;
	}
}
