/*
 * The sink that log entries go to: source type, level, message and optional exception.
 */
using System;

namespace Blocksters.Logger
{
	public interface IAppender
	{
		void Log(Type type, Level level, object message, Exception ex);
	}
}
