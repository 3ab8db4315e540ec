/*
 * Ordered severity levels: only the numeric value is compared, so Error at 70000 ranks above Warn
 * at 60000.
 */
namespace Blocksters.Logger
{
	public class Level
	{
		public static readonly Level Warn = new Level(60000, "WARN", "WARN");
		public static readonly Level Error = new Level(70000, "ERROR", "ERROR");

		private readonly int value;
		private readonly string displayName;

		/// <summary>
		/// The name argument is not stored; only the value and the display name are kept.
		/// </summary>
		public Level(int value, string name, string displayName)
		{
			this.value = value;
			this.displayName = displayName;
		}

		public string DisplayName
		{
			get { return displayName; }
		}

		public static bool operator >=(Level a, Level b)
		{
			return a.value >= b.value;
		}

		public static bool operator <=(Level a, Level b)
		{
			return a.value <= b.value;
		}
	}
}
