using System;

namespace Sierra2.Shared
{
	/// <summary>A message between the UI and a plugin: the Guid of its handler, a name, a value and parameters.</summary>
	[Serializable]
	public class Model
	{
		public Guid Udid;
		public string Name;
		public TextObject Value;
		public ParameterList Parameter;
	}
}
