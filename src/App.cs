/*
 * Sets up crash logging and an app-data folder, lowers the process priority, reads the
 * command-line flags, then runs the backend. With "-console" the backend runs on its own thread
 * next to a log window; otherwise it runs on the calling thread.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Sierra2.Backend;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace Sierra2
{
	public static class App
	{
		static readonly string applicationName = Process.GetCurrentProcess().ProcessName.Replace(".vshost", "");
		/// <summary>
		/// Folder of the entry assembly, handed to ConsoleApp.
		/// </summary>
		static readonly string applicationPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

		/// <summary>
		/// Logs the exception text, where its top stack frame is, and, for a
		/// ReflectionTypeLoadException, each loader exception, then exits with code 0.
		/// </summary>
		static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
		{
			Exception e = (Exception)args.ExceptionObject;
			String s = e.ToString();
			System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(e, true);
			var frame = st.GetFrame(0);
            s+="\r\n\r\nSource Details:";
            s+="\r\n  in file: "+frame.GetFileName();
            s+="\r\n  in method: "+frame.GetMethod();
            s+="\r\n  at line: "+frame.GetFileLineNumber();
            s+="\r\n  at column: "+frame.GetFileColumnNumber();
            if(e.GetType() == typeof(System.Reflection.ReflectionTypeLoadException))
            {
				var load_exception = e as System.Reflection.ReflectionTypeLoadException;
				foreach (var ex in load_exception.LoaderExceptions)
				{
					s+="\r\n"+ex.ToString();
				}
			}

			ConsoleTrace.TraceError(s);
			Environment.Exit(0);
		}

		public static void Start(string[] args)
		{
			AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;

			// The path ends in a backslash.
			String AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Elmetec\";
			Program.AppDataPath = AppData;

			Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.BelowNormal;

			if (!Directory.Exists(AppData))
			{
				Directory.CreateDirectory(AppData);
			}

			// Capture command line before App begins executing
			bool debug = false;
			bool console_mode = false;
			// Flags must match exactly, with the same case; "-console" also turns on debug.
			foreach ( string s in args )
			{
				if (s=="-debug")
					debug = true;
				if (s=="-console")
				{
					console_mode = true;
					debug = true;
				}
			}

			if (debug)
				ConsoleTrace.EnableDebug();

			if (console_mode == true)
			{ // Dispaly the text console in a window
				Application.EnableVisualStyles();
				// The form is built first because its constructor hooks ConsoleTrace to the window
				// before the backend starts logging.
				var console_form = new Sierra2ConsoleForm();
				var t = new Thread(() => new ConsoleApp(applicationPath, true)); // Start the backend in a seperate thread for GUI enabled console
				t.Start();

				Application.Run(console_form);
			}
			else
			{ // Text is Output via Visual Studio
				// The ConsoleApp constructor runs the polling loop on this thread.
				new ConsoleApp(applicationPath, false); // No GUI
			}

			ConsoleTrace.TraceWarning("C-Link service has exited.");
		}
	}
}
