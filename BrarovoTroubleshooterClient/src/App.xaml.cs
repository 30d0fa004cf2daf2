/*
 * Sets up logging when the application starts. It then sends unhandled exceptions from the UI
 * dispatcher, and from any other thread, to the logger.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Brarovo.Framework.Common;

namespace Brarovo.Troubleshooter.Client
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App
	{
		protected override void OnStartup( StartupEventArgs e )
		{
			base.OnStartup( e );

			// Logger settings come from log4net.config beside the executable. The second path is a
			// folder under the user's application data, which is handed to the logging setup.
			LogFactory.Instance.ConfigureFromConfig(
				Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "log4net.config" ),
				Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ), "braratro", "Troubleshooter" )
				);

			DispatcherUnhandledException += App_DispatcherUnhandledException;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
		}

		private static void CurrentDomain_UnhandledException( object sender, UnhandledExceptionEventArgs e )
		{
			LogFactory.Instance.GetLogger( typeof( App ) ).Error( e.ExceptionObject );
		}

		private static void App_DispatcherUnhandledException( object sender, DispatcherUnhandledExceptionEventArgs e )
		{
			// Handled is left unset, so after logging, the exception still goes through WPF's
			// default handling.
			LogFactory.Instance.GetLogger( typeof( App ) ).Error( "Unhandled exception", e.Exception );
		}
	}
}
