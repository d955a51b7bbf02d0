using System;
using System.Collections.Generic;

namespace Sierra2.Shared
{
	/// <summary>A Model's named parameters.</summary>
	[Serializable]
	public class ParameterList : List<KeyValuePair<string, TextObject>>
	{
	}
}
