/*
 * Wires up startup, exit and unhandled-exception handlers and sets browser host options. Startup
 * makes a MainPage the root visual, which the helpers and behaviors cast to or measure against.
 * When no debugger is attached, an unhandled exception is marked handled so the app keeps running,
 * and is reported by throwing a JavaScript Error in the hosting page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SilverCircus
{
	public partial class App : Application
	{

		public App()
		{
			this.Startup += this.Application_Startup;
			this.Exit += this.Application_Exit;
			this.UnhandledException += this.Application_UnhandledException;

			InitializeComponent();

			// The frame rate cap of 40 per second also limits how often the per-frame Rendering
			// handlers run.
			Application.Current.Host.Settings.EnableAutoZoom = true;
			Application.Current.Host.Settings.MaxFrameRate = 40;
		}

		void Application_Startup(object sender, StartupEventArgs e)
		{
			RootVisual = new MainPage();
		}

		void Application_Exit(object sender, EventArgs e)
		{
		}

		void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
		{
			// If the app is running outside of the debugger then report the exception using
			// the browser's exception mechanism. On IE this will display it a yellow alert 
			// icon in the status bar and Firefox will display a script error.
			if (!System.Diagnostics.Debugger.IsAttached)
			{

				// NOTE: This will allow the application to continue running after an exception has been thrown
				// but not handled. 
				e.Handled = true;
				// Reporting is queued on the dispatcher, so it runs after this handler returns.
				Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
			}
		}
		private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
		{
			// Any failure while reporting is swallowed, so reporting cannot raise a further
			// unhandled exception.
			try
			{
				string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
				// Backslashes are doubled, double quotes become single quotes and CRLF becomes a
				// literal \n, so the message fits inside the double-quoted JavaScript string built
				// below.
				errorMsg = errorMsg.Replace("\\", "\\\\").Replace('"', '\'').Replace("\r\n", @"\n");

				System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
			}
			catch (Exception)
			{
			}
		}
	}
}
