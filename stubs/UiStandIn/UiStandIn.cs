// Stand-in for the UI program that talks to the Sierra2 service: it sends one Model made from its
// arguments, then prints every Model the service sends until the service closes or 10 s pass.
// Usage: mono UiStandIn.exe PORT GUID NAME VALUE [KEY=VALUE ...]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using NetSerializer;
using Sierra2.Shared;

namespace UiStandIn
{
	static class Program
	{
		static void Main(string[] args)
		{
			var parameters = new ParameterList();
			foreach (string pair in args.Skip(4))
			{
				int split = pair.IndexOf('=');
				parameters.Add(new KeyValuePair<string, TextObject>(pair.Substring(0, split), new TextObject(pair.Substring(split + 1))));
			}
			Serializer.Initialize(new Type[] { typeof(Model) });

			using (var client = new TcpClient("127.0.0.1", int.Parse(args[0])))
			using (new Timer(_ => client.Close(), null, 10000, Timeout.Infinite))
			{
				var stream = client.GetStream();
				Serializer.Serialize(stream, new Model { Udid = new Guid(args[1]), Name = args[2], Value = new TextObject(args[3]), Parameter = parameters });
				try
				{
					while (true)
					{
						var model = (Model)Serializer.Deserialize(stream);
						Console.WriteLine(model.Udid + " " + model.Name + " = " + (string)model.Value);
						foreach (var parameter in model.Parameter ?? new ParameterList())
							Console.WriteLine("  " + parameter.Key + ": " + (string)parameter.Value);
					}
				}
				catch (Exception) // The service closed the connection, or the time ran out
				{
				}
			}
		}
	}
}
