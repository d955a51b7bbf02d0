using System.IO;

namespace Sierra2.Backend
{
	public static class TempMap
	{
		/// <summary>Makes the folder Temp under path, emptied of what an earlier run left.</summary>
		public static void Init(string path)
		{
			string temp = Path.Combine(path, "Temp");
			if (Directory.Exists(temp))
				Directory.Delete(temp, true);
			Directory.CreateDirectory(temp);
			ConsoleTrace.TraceInformation("TempMap: " + temp);
		}
	}
}
