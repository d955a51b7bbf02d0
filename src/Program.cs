using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sierra2.Backend;

namespace Sierra2
{
	[SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.ControlAppDomain)]
	static class Program
	{
		public static String AppDataPath;
		public static Dictionary<String, Assembly> Assemblies = new Dictionary<String, Assembly>();
		static Assembly executingAssembly = Assembly.GetExecutingAssembly();

		#region Assembly loading

		/// <summary>
		/// Wait for the previous instance to destroy itself on update
		/// </summary>
		static bool getPrevInstance(String currPrsName = "", int delay = 500)
		{
			// An empty name means the current process name.
			if (currPrsName == "")
				currPrsName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
			var sameNameProcesses = System.Diagnostics.Process.GetProcessesByName(currPrsName);
			// More than one process with this name means another instance is running. The checks
			// wait 500, 1000 and then 2000 ms, about 3.5 s in all. If an extra instance is still
			// present after the last wait, this returns true.
			if (sameNameProcesses.Length > 1)
			{
				System.Threading.Thread.Sleep(delay);
				return delay >= 2000 ? true : getPrevInstance(currPrsName, delay * 2);
			}
			return false;
		}

		static void AddAssembly(String name)
		{
			Byte[] assemblyData = null;
			Byte[] count_buffer = new Byte[4];
			Stream fs = null;
			int total_len = 0;
			int current_len = 0;

			// Names starting with "Sierra2." are embedded resource names; the rest are file paths.
			// Either way the dictionary key becomes the bare file name.
			if (name.StartsWith("Sierra2."))
			{
				fs = executingAssembly.GetManifestResourceStream(name);
				name = name.Replace("Sierra2.ManagedDlls.", "");
			}
			else
			{
				fs = File.Open(name, FileMode.Open, FileAccess.Read, FileShare.Read);
				name = Path.GetFileName(name);
			}


			if (name.EndsWith(".gz.dll"))
			{ // Accomodating Srv Service style, gzipped dlls
				using (var gzip = new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Decompress, true))
				{
					// The first pass counts the decompressed length in 4-byte reads. leaveOpen
					// keeps fs usable so it can be rewound for the second pass.
					do
					{ // Calculate uncompressed size
						current_len = gzip.Read(count_buffer, 0, 4);
						total_len += current_len;
					} while (current_len > 0);
				}
				fs.Position = 0;
				assemblyData = new Byte[total_len];

				using (var gzip = new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Decompress))
				{
					// Read may return fewer bytes than asked for, so read until the buffer is full.
					int offset = 0;
					while (offset < total_len && (current_len = gzip.Read(assemblyData, offset, total_len - offset)) > 0)
						offset += current_len;
				}
				name = name.Replace(".gz.dll", ".dll");
			}
			else
			{ // Sierra (C-Link) style dlls
				assemblyData = new Byte[fs.Length];
				fs.Read(assemblyData, 0, assemblyData.Length);
			}
			fs.Dispose();

			// Add throws if two sources yield the same file name, for example the same DLL both
			// embedded and installed.
			Assemblies.Add(name, Assembly.Load(assemblyData));
		}

		static void GetAssemblies()
		{
			// Load assemblies from resource
			List<string> dll_list = executingAssembly.GetManifestResourceNames().Where(n => n.EndsWith(".dll")).ToList();

			// Load assemblies from installation directory
			// Various types of installed pre-built dlls in debug or srv service mode
			dll_list.AddRange(Directory.GetFiles(Path.GetDirectoryName(executingAssembly.Location), "Sierra2.Backend.*.dll"));

			foreach (String name in dll_list)
			{
				AddAssembly(name);
			}
		}
		#endregion
		[STAThread]
		static void Main(String[] args)
		{
			// If an older instance of our app is running exit silently
			if (getPrevInstance(String.Empty, 500))
			{
				return;
			}

			// Do not run unless the system booted normally
			if (SystemInformation.BootMode != BootMode.Normal)
				return;

			#region Resource Assemblies

			GetAssemblies();

			// A requested assembly is resolved by its simple name plus ".dll" from the copies
			// loaded in memory. Returning null lets the load fail as usual.
			AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
			{
				String assemblyName = new AssemblyName(e.Name).Name + ".dll";
				if (Assemblies.ContainsKey(assemblyName))
				{
					return Assemblies[assemblyName];
				}

				return null;
			};
			#endregion

			try
			{
				// Exceptions escaping App.Start are swallowed, so the process ends without output.
				App.Start(args);
			}
			catch (Exception)
			{
			}
		}

	}
}
