using System;
using System.Collections.Generic;
using Sierra2.Backend;
using Sierra2.Shared;

namespace Sierra2.Backend.Example
{
	/// <summary>
	/// Answers each Model sent to its Guid with an "Echo" of it, and sends the number of polls so
	/// far while a UI is connected.
	/// </summary>
	public class ExamplePlugin : IPlugin
	{
		public static readonly Guid EchoGuid = new Guid("5e7a2b1c-0000-4000-8000-0000000e4a01");

		string app_data_path;
		MessageHandler message_handler;
		int polls;

		public void SetAppDataPath(string path)
		{
			app_data_path = path;
		}

		public void SetMessageHandler(MessageHandler handler)
		{
			message_handler = handler;
		}

		public Dictionary<Guid, Action<Model>> InitModule()
		{
			return new Dictionary<Guid, Action<Model>> { { EchoGuid, Echo } };
		}

		void Echo(Model model)
		{
			ConsoleTrace.TraceInformation("Example got " + model.Name + " = " + (string)model.Value + ", app data in " + app_data_path);
			message_handler.Send(new Model { Udid = EchoGuid, Name = "Echo", Value = model.Value, Parameter = model.Parameter });
		}

		public Dictionary<Guid, Action<Model>> UpdateModule()
		{
			polls++;
			if (MessageHandler.IsConnected)
				message_handler.Send(new Model { Udid = EchoGuid, Name = "Polls", Value = new TextObject(polls.ToString()) });
			return null;
		}
	}
}
