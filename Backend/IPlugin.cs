using System;
using System.Collections.Generic;
using Sierra2.Shared;

namespace Sierra2.Backend
{
	/// <summary>
	/// A plugin in a Sierra2.Backend.*.dll assembly. InitModule and UpdateModule return the
	/// handlers to register, each for the Guid of the Models it takes.
	/// </summary>
	public interface IPlugin
	{
		void SetAppDataPath(string path);
		void SetMessageHandler(MessageHandler handler);
		Dictionary<Guid, Action<Model>> InitModule();
		Dictionary<Guid, Action<Model>> UpdateModule();
	}
}
