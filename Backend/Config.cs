/*
 * Writes every appSettings key and its value to ConsoleTrace, once for each Init call.
 */
using System.Configuration;

namespace Sierra2.Backend
{
	public static class Config
	{
		/// <summary>Traces each of the program's appSettings.</summary>
		public static void Init()
		{
			// Keys come from AllKeys, so a key with an empty value is still traced.
			foreach (string key in ConfigurationManager.AppSettings.AllKeys)
				ConsoleTrace.TraceInformation("Config " + key + ": " + ConfigurationManager.AppSettings[key]);
		}
	}
}
