// Stand-in for the NetSerializer library, which no registry here serves: it writes and reads
// objects of the types given to Initialize with the framework's BinaryFormatter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace NetSerializer
{
	public static class Serializer
	{
		static readonly HashSet<Type> root_types = new HashSet<Type>();

		/// <summary>Records the types that Serialize accepts.</summary>
		public static void Initialize(Type[] rootTypes)
		{
			lock (root_types)
				root_types.UnionWith(rootTypes);
		}

		public static void Serialize(Stream stream, object ob)
		{
			lock (root_types)
				if (!root_types.Contains(ob.GetType()))
					throw new InvalidOperationException("Type not given to Initialize: " + ob.GetType());
			new BinaryFormatter().Serialize(stream, ob);
		}

		/// <summary>Reads one object from the stream.</summary>
		public static object Deserialize(Stream stream)
		{
			return new BinaryFormatter().Deserialize(stream);
		}
	}
}
