using System;
using log4net;

namespace Brarovo.Framework.Common
{
	/// <summary>
	/// Выдаёт логгеры log4net.
	/// </summary>
	public sealed class LogFactory
	{
		private static readonly LogFactory instance = new LogFactory();

		public static LogFactory Instance
		{
			get { return instance; }
		}

		public ILog GetLogger(Type type)
		{
			return LogManager.GetLogger(type);
		}
	}
}
