/*
 * Holds one shared appender; each Configure call replaces the previous one.
 */
namespace Blocksters.Logger
{
	public static class LogManager
	{
		private static IAppender appender;

		public static void Configure(IAppender appender)
		{
			LogManager.appender = appender;
		}
	}
}
