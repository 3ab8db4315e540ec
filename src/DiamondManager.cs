using UnityEngine;

// The diamond balance (the premium currency), kept on PlayerPrefs. Only the game's own awards add
// to it; buying diamonds goes through the store, which is not part of the game's files.
public static class DiamondManager
{
	private const string Key = "Diamonds";

	public static int balance
	{
		get { return PlayerPrefs.GetInt(Key, 0); }
	}

	public static void Award(int amount)
	{
		PlayerPrefs.SetInt(Key, balance + amount);
		PlayerPrefs.Save();
	}

	// Takes the amount only when the balance covers it.
	public static bool Spend(int amount)
	{
		if (amount > balance)
			return false;
		PlayerPrefs.SetInt(Key, balance - amount);
		PlayerPrefs.Save();
		return true;
	}
}
