// Stand-in for the macOS framework type Foundation.NSObject, headless: key-value coding over a plain dictionary.
using System.Collections.Generic;

namespace Foundation
{
	public partial class NSObject
	{
		Dictionary<string, NSObject> values;

		public virtual void AwakeFromNib ()
		{
		}

		public virtual NSObject ValueForKey (NSString key)
		{
			NSObject value = null;
			values?.TryGetValue (key.ToString (), out value);
			return value;
		}

		public virtual void SetValueForKey (NSObject value, NSString key)
		{
			(values ??= new Dictionary<string, NSObject> ()) [key.ToString ()] = value;
		}
	}
}
