// Stand-in for the Android plug-in's native message box: keeps the last one opened for the host to print.
public class AndroidMessage
{
	public static AndroidMessage current;
	public string title;
	public string message;

	public static AndroidMessage Create(string title, string message)
	{
		current = new AndroidMessage { title = title, message = message };
		return current;
	}
}
