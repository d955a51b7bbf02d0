/*
 * Integration tests that run one ConsoleApp with three test plugins and talk to it over TCP as the
 * UI would. BackendFixture is shared by every test in ConsoleAppTests: it captures all trace
 * output and maps the test and backend assemblies into Program.Assemblies. It also points the app
 * at a fresh temp folder before the ConsoleApp is constructed. Tests send NetSerializer-serialized
 * Models to the MessagePort from appSettings and then check replies, the plugins' static fields or
 * the captured trace text. Those static fields are written from backend threads and read by the
 * tests, which is why they use Interlocked or a BlockingCollection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NetSerializer;
using Sierra2.Backend;
using Sierra2.Shared;
using Xunit;

namespace Sierra2.Tests
{
	// Comes before TestPlugin, so it is polled first in each pass.
	public class BrokenPollPlugin : IPlugin
	{
		public void SetAppDataPath(string path)
		{
		}

		public void SetMessageHandler(MessageHandler handler)
		{
		}

		public Dictionary<Guid, Action<Model>> InitModule()
		{
			return new Dictionary<Guid, Action<Model>>();
		}

		public Dictionary<Guid, Action<Model>> UpdateModule()
		{
			// PluginsArePolledAndMayAddHandlers waits for TestPlugin.Polls to reach 3, so it
			// relies on polling going on past this throw.
			throw new InvalidOperationException("every poll fails");
		}
	}

	public class TestPlugin : IPlugin
	{
		public static readonly Guid Echo = new Guid("00000000-0000-0000-0000-0000000ec401");
		public static readonly Guid Throws = new Guid("00000000-0000-0000-0000-0000000ec402");
		public static readonly Guid Added = new Guid("00000000-0000-0000-0000-0000000ec403");
		/// <summary>
		/// The handler for Added puts models here, so a test can wait for one with a timeout.
		/// </summary>
		public static readonly BlockingCollection<Model> Received = new BlockingCollection<Model>();
		public static string AppDataPath;
		/// <summary>
		/// Raised with Interlocked because a backend thread polls while the test thread reads.
		/// </summary>
		public static int Polls;
		MessageHandler handler;

		public void SetAppDataPath(string path)
		{
			AppDataPath = path;
		}

		public void SetMessageHandler(MessageHandler message_handler)
		{
			handler = message_handler;
		}

		public Dictionary<Guid, Action<Model>> InitModule()
		{
			// Echo calls the handler stored by SetMessageHandler, so that call must come before
			// any Echo model arrives.
			return new Dictionary<Guid, Action<Model>>
			{
				{ Echo, m => handler.Send(new Model { Udid = Echo, Name = "Echo", Value = m.Value }) },
				{ Throws, m => { throw new InvalidOperationException("handler fails"); } },
			};
		}

		public Dictionary<Guid, Action<Model>> UpdateModule()
		{
			// The first poll throws and every later poll returns the Added handler, so Added only
			// works after the second poll.
			if (Interlocked.Increment(ref Polls) == 1)
				throw new InvalidOperationException("first poll fails");
			return new Dictionary<Guid, Action<Model>> { { Added, Received.Add } };
		}
	}

	public class FailingPlugin : IPlugin
	{
		public static bool Polled;

		public void SetAppDataPath(string path)
		{
		}

		public void SetMessageHandler(MessageHandler handler)
		{
		}

		/// <summary>
		/// PluginsArePolledAndMayAddHandlers expects Polled to stay false, so a plugin whose
		/// InitModule throws is never polled.
		/// </summary>
		public Dictionary<Guid, Action<Model>> InitModule()
		{
			throw new InvalidOperationException("init fails");
		}

		public Dictionary<Guid, Action<Model>> UpdateModule()
		{
			Polled = true;
			return null;
		}
	}

	/// <summary>Runs one ConsoleApp, as App.Start makes it in console mode, with the plugins above.</summary>
	public class BackendFixture : TraceListener
	{
		/// <summary>
		/// A new Guid makes the folder unique for each run, and a trailing slash is appended to the
		/// path.
		/// </summary>
		public readonly string AppDataPath = Path.Combine(Path.GetTempPath(), "Sierra2.Tests." + Guid.NewGuid()) + "/";
		readonly StringBuilder trace = new StringBuilder();

		public BackendFixture()
		{
			// Registering as a listener sends all Trace output into the trace buffer read through
			// Traced.
			Trace.Listeners.Add(this);
			Program.AppDataPath = AppDataPath;
			Directory.CreateDirectory(AppDataPath);
			Program.Assemblies["Sierra2.Backend.Tests.dll"] = typeof(TestPlugin).Assembly;
			Program.Assemblies["Sierra2.Backend.dll"] = typeof(IPlugin).Assembly;
			// All of the setup above must run before this constructor, which is why the instance
			// is not kept.
			new ConsoleApp(AppDataPath, true);
		}

		public string Traced
		{
			// Locked because trace writes can come from backend threads while a test reads.
			get { lock (trace) return trace.ToString(); }
		}

		public override void Write(string message)
		{
			lock (trace) trace.Append(message);
		}

		public override void WriteLine(string message)
		{
			lock (trace) trace.AppendLine(message);
		}

		public static TcpClient ConnectUi()
		{
			var ui = new TcpClient("127.0.0.1", int.Parse(ConfigurationManager.AppSettings["MessagePort"]));
			// After 20 s without data a read throws instead of blocking the test forever.
			ui.ReceiveTimeout = 20000;
			return ui;
		}

		public static void WaitUntil(Func<bool> condition)
		{
			// Checks up to 300 times at 100 ms, about 30 s, then asserts once more so that a late
			// success still passes.
			for (int i = 0; i < 300 && !condition(); i++)
				Thread.Sleep(100);
			Assert.True(condition());
		}
	}

	public class ConsoleAppTests : IClassFixture<BackendFixture>
	{
		readonly BackendFixture backend;

		public ConsoleAppTests(BackendFixture backend)
		{
			this.backend = backend;
		}

		[Fact]
		public void ModelsPassBetweenUiAndPluginHandlers()
		{
			var unknown = Guid.NewGuid();
			using (var ui = BackendFixture.ConnectUi())
			{
				var stream = ui.GetStream();
				// Only the Echo model answers, so the first model read back must be the echo, even
				// though two others were sent before it.
				Serializer.Serialize(stream, new Model { Udid = unknown, Name = "Nobody", Value = new TextObject("lost") });
				Serializer.Serialize(stream, new Model { Udid = TestPlugin.Throws, Name = "Throw" });
				var parameters = new ParameterList { new KeyValuePair<string, TextObject>("colour", new TextObject("red")) };
				Serializer.Serialize(stream, new Model { Udid = TestPlugin.Echo, Name = "Hello", Value = new TextObject("World"), Parameter = parameters });

				var answer = (Model)Serializer.Deserialize(stream);
				Assert.Equal("Echo", answer.Name);
				Assert.Equal("World", (string)answer.Value);
				// MessageHandler.IsConnected stays true while this socket is open and should turn
				// false after it is disposed.
				Assert.True(MessageHandler.IsConnected);
			}
			// The expected trace text uses "\r\n" line breaks, with each detail indented by two
			// spaces.
			Assert.Contains("Guid not found: " + unknown + "\r\n  Name: Nobody, Value: lost", backend.Traced);
			Assert.Contains("handler fails", backend.Traced);
			Assert.Contains("{ID-ec401} Hello, World\r\n  colour: red", backend.Traced);
			BackendFixture.WaitUntil(() => !MessageHandler.IsConnected);
		}

		[Fact]
		public void PluginsArePolledAndMayAddHandlers()
		{
			Assert.Equal(backend.AppDataPath, TestPlugin.AppDataPath);
			// With the first poll failing, three polls mean at least one later poll has returned
			// the Added handler.
			BackendFixture.WaitUntil(() => TestPlugin.Polls >= 3);
			Assert.Contains("first poll fails", backend.Traced);
			Assert.Contains("init fails", backend.Traced);
			Assert.False(FailingPlugin.Polled);
			// Both assemblies were mapped by the fixture, so no "Loaded assembly" line is expected
			// for the backend.
			Assert.DoesNotContain("Loaded assembly Sierra2.Backend,", backend.Traced);
			// This line is traced while no UI is connected, before this test connects one.
			Assert.Contains("No connection to UI, backend updates will slow.", backend.Traced);

			using (var ui = BackendFixture.ConnectUi())
			{
				Serializer.Serialize(ui.GetStream(), new Model { Udid = TestPlugin.Added, Name = "Added" });
				// A 20 s timeout makes a lost message fail the test instead of hanging.
				Assert.True(TestPlugin.Received.TryTake(out Model model, 20000));
				Assert.Equal("Added", model.Name);
			}
		}
	}
}
