using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Windows.Forms;
using System.Security.Permissions;
using Sierra2.Backend;
using Sierra2.Shared;
using System.Threading;
using System.Reflection;
using System.Linq;
using System.Collections.Concurrent;
using NetSerializer;
using System.Runtime.InteropServices;

namespace Sierra2
{
	/// <summary>
	/// Loads the plugin assemblies, keeps a table mapping each Guid to its handler, and polls every
	/// loaded plugin in a loop.
	/// </summary>
	class ConsoleApp
	{
		#region Message loop

		void DumpPacket(Model device)
		{
			string s = device.Udid.ToString();
			// The short ID is the last five characters of the Guid string.
			string singleLine = "{ID-"+s.Substring(s.Length-5)+"} " + device.Name.ToString() + ", " + (string)device.Value;
			if (device.Parameter != null)
			{
				foreach (var x in device.Parameter.ToList())
					singleLine += "\r\n  " + x.Key.ToString() +": "+ (string)x.Value;
			}
			ConsoleTrace.TraceInformation(singleLine);
		}

		void DispatchMessage(Model new_data)
		{
			// A message whose Guid has no non-null handler is only logged as a warning.
			if (event_table.ContainsKey(new_data.Udid) && event_table[new_data.Udid] != null)
			{
				DumpPacket(new_data);
				event_table[new_data.Udid](new_data);
			}
			else
				ConsoleTrace.TraceWarning("Guid not found: " + new_data.Udid + "\r\n" +
					"  Name: " + new_data.Name + ", " +
					"Value: " + (string)new_data.Value);
		}
		#endregion

		readonly ConcurrentDictionary<Guid, Action<Model>> event_table = new ConcurrentDictionary<Guid, Action<Model>>();
		readonly MessageServer msg_server;
		/// <summary>
		/// Accepts names containing "Sierra2.Backend." and ".dll", except Sierra2.Backend.dll
		/// itself.
		/// </summary>
		bool Matches(string assem_name)
		{
			if (!assem_name.Contains("Sierra2.Backend."))
				return false;

			if (!assem_name.Contains(".dll"))
				return false;

			if (assem_name.Contains("Sierra2.Backend.dll")) // Don't load Backend.dll
				return false;

			return true;
		}

		static readonly List<IPlugin> LoadedPlugins = new List<IPlugin>();

		public bool Suspended = false;

		public ConsoleApp(string application_path, bool console_mode)
		{
			Type[] serialized_types = new Type[]
			{
				typeof(ParameterList),
				typeof(Model),
				typeof(TextObject),

				typeof(Model[]),
				typeof(Dictionary<Guid, Model>),
				typeof(Dictionary<Guid, double>),
				typeof(Dictionary<string, byte[]>),
				typeof(Dictionary<Model, OpenHardwareMonitor.Hardware.IControl>),
			};

			// Generate a serializer with target types for speed
			Serializer.Initialize(serialized_types);

			msg_server = new MessageServer(DispatchMessage);
			Config.Init(); // Initialize after net is up
			TempMap.Init(Program.AppDataPath); //Initealize temp

			foreach (var kvPair in Program.Assemblies)
			{
				if (!Matches(kvPair.Key))
					continue;

				{ // Plugin looks good so try to init it
					var assem = kvPair.Value;
					ConsoleTrace.TraceInformation("Loaded assembly " + assem.GetName());
					foreach (Type type in assem.GetTypes())
					{
						// Find plugin interface 
						if (type.GetInterface("IPlugin") == null)
							continue;

						var obj = (IPlugin)assem.CreateInstance(type.FullName);
						Dictionary<Guid, Action<Model>> result;
						// If a plugin throws here, it is logged, its handlers are not registered
						// and it is never polled.
						try
						{
							obj.SetAppDataPath(Program.AppDataPath);
							obj.SetMessageHandler(msg_server);
							result = obj.InitModule();
						}
						catch (Exception ex) // Don't take down the app if the plugin cannot be initialized
						{
							ConsoleTrace.TraceError(ex.ToString());
							result = null;
						}

						if (result != null)
						{
							foreach (KeyValuePair<Guid, Action<Model>> keyValue in result)
							{
								// Null handlers are skipped. A later registration for the same
								// Guid replaces the earlier one.
								if (keyValue.Value != null)
									event_table[keyValue.Key] = keyValue.Value;
							}

							LoadedPlugins.Add(obj);
						}
					}
				}
			}

			// In console mode, polling runs on a background thread so it does not keep the process
			// alive. Otherwise console_thread loops forever and this constructor never returns.
			if (console_mode)
			{
				var t = new Thread(console_thread);
				t.Name = "Update Plugins Thread";

				t.IsBackground = true;
				t.Start();
			}
			else
				console_thread();
		}

		void console_thread()
		{
			while (true)
			{
				if (MessageHandler.IsConnected == false)
					ConsoleTrace.TraceWarning("No connection to UI, backend updates will slow.");

				try
				{
					// ToList polls over a snapshot of the plugin list.
					foreach (IPlugin plugin in LoadedPlugins.ToList())
					{
						// With n plugins, one pass takes roughly n × 0.765 s plus 2 s, e.g. about
						// 4.3 s for three plugins.
						RandomSleep.About(765);
						if (plugin == null)
							continue;
						Dictionary<Guid, Action<Model>> result;
						try
						{
							result = plugin.UpdateModule();
						}
						catch (Exception ex) // A failing plugin does not keep the ones after it from their poll
						{
							ConsoleTrace.TraceError(ex.ToString());
							continue;
						}
						if (result != null)
						{
							// UpdateModule can add or replace handlers while running.
							foreach (var keyValue in result.ToList())
							{
								if (keyValue.Value != null)
									event_table[keyValue.Key] = keyValue.Value;
							}
						}
					}
					RandomSleep.About(2000);
				}
				catch (ThreadAbortException)
				{
					// Only a thread abort ends the loop. Any other exception is logged and the
					// next pass starts again from the first plugin; one thrown by a plugin's
					// UpdateModule is logged above and the pass goes on with the next plugin.
					break;
				}
				catch (Exception ex)
				{
					ConsoleTrace.TraceError(ex.ToString());
				}
			}
		}

		public void Close()
		{

		}
	}
}
