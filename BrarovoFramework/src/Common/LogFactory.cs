using System;
using System.IO;
using log4net;
using log4net.Config;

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

		/// <summary>
		/// Настраивает log4net из файла; папку логов файл получает как %property{LogFolder}.
		/// </summary>
		public void ConfigureFromConfig(string configFile, string logFolder)
		{
			GlobalContext.Properties["LogFolder"] = logFolder;
			XmlConfigurator.ConfigureAndWatch(new FileInfo(configFile));
		}

		public ILog GetLogger(Type type)
		{
			return LogManager.GetLogger(type);
		}
	}
}
