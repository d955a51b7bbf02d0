using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NetSerializer;
using Sierra2.Shared;

namespace Sierra2.Backend
{
	/// <summary>
	/// Listens on 127.0.0.1 at the MessagePort setting for one UI at a time, hands each Model it
	/// sends to dispatch, and sends it the plugins' Models.
	/// </summary>
	public class MessageServer : MessageHandler
	{
		readonly Action<Model> dispatch;
		readonly TcpListener listener;
		readonly object send_lock = new object();
		NetworkStream ui_stream;

		public MessageServer(Action<Model> dispatch)
		{
			this.dispatch = dispatch;
			listener = new TcpListener(IPAddress.Loopback, int.Parse(ConfigurationManager.AppSettings["MessagePort"]));
			listener.Start();

			var t = new Thread(Listen);
			t.Name = "Message Server Thread";
			t.IsBackground = true;
			t.Start();
		}

		void Listen()
		{
			while (true)
			{
				using (TcpClient client = listener.AcceptTcpClient())
				{
					NetworkStream stream = client.GetStream();
					lock (send_lock)
					{
						ui_stream = stream;
						IsConnected = true;
					}
					ConsoleTrace.TraceInformation("UI connected");
					try
					{
						while (true)
						{
							var model = (Model)Serializer.Deserialize(stream);
							try
							{
								dispatch(model);
							}
							catch (Exception ex)
							{
								ConsoleTrace.TraceError(ex.ToString());
							}
						}
					}
					catch (Exception) // The UI closed the connection or sent what is not a Model
					{
					}
					lock (send_lock)
					{
						IsConnected = false;
						ui_stream = null;
					}
					ConsoleTrace.TraceInformation("UI disconnected");
				}
			}
		}

		/// <summary>Sends the Model to the UI, or drops it while none is connected.</summary>
		public override void Send(Model model)
		{
			lock (send_lock)
			{
				if (ui_stream != null)
					Serializer.Serialize(ui_stream, model);
			}
		}
	}
}
