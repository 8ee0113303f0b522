// Stand-in for the macOS framework type Foundation.NSDictionary, headless: an ordered key/value store.
using System.Collections.Generic;

namespace Foundation
{
	public partial class NSDictionary : NSObject
	{
		protected readonly Dictionary<object, object> entries = new Dictionary<object, object> ();

		public NSDictionary ()
		{
		}

		/// <summary>Keys and values alternate: key, value, key, value...</summary>
		public NSDictionary (object first, object second, params object[] args)
		{
			entries [first] = second;
			for (int i = 0; i + 1 < args.Length; i += 2)
				entries [args [i]] = args [i + 1];
		}

		public nuint Count => (nuint)entries.Count;

		public object this [object key] => entries.TryGetValue (key, out var value) ? value : null;
	}
}
