/*
 * A serializable wrapper around one string, read back by explicit cast or ToString.
 */
using System;

namespace Sierra2.Shared
{
	[Serializable]
	public class TextObject
	{
		readonly string text;

		public TextObject(string text)
		{
			this.text = text;
		}

		public static explicit operator string(TextObject value)
		{
			// A null TextObject casts to a null string instead of throwing.
			return value?.text;
		}

		public override string ToString()
		{
			return text;
		}
	}
}
