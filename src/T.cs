// Translation: the game's keys are written in its one language, so each key is its own text.
public static class T
{
	private static string Format(string key, object[] args)
	{
		return args == null || args.Length == 0 ? key : string.Format(key, args);
	}

	public static string UI(string key, params object[] args)
	{
		return Format(key, args);
	}

	public static string Items(string key, params object[] args)
	{
		return Format(key, args);
	}

	public static string ItemNames(string key)
	{
		return key;
	}

	public static string Mobs(string key)
	{
		return key;
	}

	public static string Achievements(string key, params object[] args)
	{
		return Format(key, args);
	}

	public static string Quests(string key, params object[] args)
	{
		return Format(key, args);
	}
}
