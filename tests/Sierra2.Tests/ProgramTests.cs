using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Sierra2.Tests
{
	/// <summary>Starts the built Sierra2.exe under mono, with its trace on standard output.</summary>
	sealed class Run : IDisposable
	{
		public static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sierra2.exe");
		public readonly Process Process;
		readonly StringBuilder output = new StringBuilder();

		/// <param name="as_user">Runs it as the unprivileged user nobody.</param>
		public Run(string exe, string args, bool as_user = false)
		{
			string command = "\"" + exe + "\" " + args;
			var info = as_user
				? new ProcessStartInfo("setpriv", "--reuid=nobody --regid=nogroup --clear-groups mono " + command)
				: new ProcessStartInfo("mono", command);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			// Keeps the app data folder, and the Temp folder it empties, out of the user's own.
			info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.GetDirectoryName(exe);
			Process = Process.Start(info);
			Process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			Process.BeginOutputReadLine();
		}

		public string Output
		{
			get { lock (output) return output.ToString(); }
		}

		public void Dispose()
		{
			if (!Process.HasExited)
				Process.Kill();
			Process.WaitForExit();
			Process.Dispose();
		}
	}

	// One class, so that no two of these run at the same time.
	public class ProgramTests
	{
		static readonly int port = int.Parse(ConfigurationManager.OpenExeConfiguration(Run.Exe).AppSettings.Settings["MessagePort"].Value);

		[Fact]
		public void GzippedPluginIsLoaded()
		{
			string bin = Path.GetDirectoryName(Run.Exe);
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Sierra2.Tests." + Guid.NewGuid())).FullName;
			foreach (string file in Directory.GetFiles(bin))
				if (Path.GetFileName(file) != "Sierra2.Backend.Example.dll")
					File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
			using (var plain = File.OpenRead(Path.Combine(bin, "Sierra2.Backend.Example.dll")))
			using (var gzip = new GZipStream(File.Create(Path.Combine(dir, "Sierra2.Backend.Example.gz.dll")), CompressionMode.Compress))
				plain.CopyTo(gzip);

			// The folder is root's, as a program folder that a normal user may only read.
			using (var run = new Run(Path.Combine(dir, "Sierra2.exe"), "-debug", true))
			{
				BackendFixture.WaitUntil(() => run.Output.Contains("No connection to UI"));
				Assert.Contains("Loaded assembly Sierra2.Backend.Example,", run.Output);
			}
		}

		[Fact]
		public void SecondStartExitsSilentlyWhileTheFirstRuns()
		{
			using (var first = new Run(Run.Exe, ""))
			{
				BackendFixture.WaitUntil(() =>
				{
					try
					{
						new TcpClient("127.0.0.1", port).Close();
						return true;
					}
					catch (SocketException)
					{
						return false;
					}
				});
				using (var second = new Run(Run.Exe, "-debug"))
				{
					Assert.True(second.Process.WaitForExit(20000));
					second.Process.WaitForExit();
					Assert.Equal(0, second.Process.ExitCode);
					Assert.Equal("", second.Output.Trim());
				}
				Assert.False(first.Process.HasExited);
			}
		}

		[Fact]
		public void UnhandledExceptionIsTracedWithSourceDetailsAndExitsWithZero()
		{
			var taken = new TcpListener(IPAddress.Loopback, port);
			// Lets the port be taken while connections of the tests before are still closing.
			taken.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			taken.Start();
			try
			{
				using (var run = new Run(Run.Exe, "-console"))
				{
					Assert.True(run.Process.WaitForExit(30000));
					run.Process.WaitForExit();
					Assert.Equal(0, run.Process.ExitCode);
					Assert.Contains("SocketException", run.Output);
					Assert.Contains("Source Details:", run.Output);
				}
			}
			finally
			{
				taken.Stop();
			}
		}
	}
}
