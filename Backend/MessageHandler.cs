using Sierra2.Shared;

namespace Sierra2.Backend
{
	/// <summary>What plugins send their Models to the UI through.</summary>
	public abstract class MessageHandler
	{
		/// <summary>True while a UI is connected.</summary>
		public static bool IsConnected { get; protected set; }

		public abstract void Send(Model model);
	}
}
