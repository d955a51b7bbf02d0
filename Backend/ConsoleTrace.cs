using System;
using System.Diagnostics;
using System.Drawing;

namespace Sierra2.Backend
{
	/// <summary>
	/// Writes the backend's trace to System.Diagnostics.Trace and, once enabled, to standard output
	/// and to the debug window.
	/// </summary>
	public static class ConsoleTrace
	{
		static Action<string, Color> console;

		/// <summary>Also writes every trace line to standard output.</summary>
		public static void EnableDebug()
		{
			Trace.Listeners.Add(new ConsoleTraceListener());
		}

		/// <summary>Hands every later trace line, with its colour, to the debug window.</summary>
		public static void EnableConsole(Action<string, Color> append_text)
		{
			console = append_text;
		}

		public static void TraceInformation(string s)
		{
			Trace.TraceInformation(s);
			console?.Invoke(s, Color.Black);
		}

		public static void TraceWarning(string s)
		{
			Trace.TraceWarning(s);
			console?.Invoke(s, Color.Orange);
		}

		public static void TraceError(string s)
		{
			Trace.TraceError(s);
			console?.Invoke(s, Color.Red);
		}
	}
}
