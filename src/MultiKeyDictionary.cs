/*
 * Two-level dictionary that maps an outer key to an inner dictionary of second-key-to-value pairs.
 */
using System.Collections.Generic;
public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
	public new Dictionary<T2, T3> this[T1 key]
	{
		get
		{
			// Reading a missing outer key adds an empty inner dictionary, so lookups also grow the
			// map.
			if (!ContainsKey(key))
			{
				Add(key, new Dictionary<T2, T3>());
			}

			Dictionary<T2, T3> mapping;
			TryGetValue(key, out mapping);
			return mapping;
		}
	}

	public bool ContainsKey(T1 key1, T2 key2)
	{
		Dictionary<T2, T3> mapping;
		TryGetValue(key1, out mapping);
		if (mapping == null)
			return false;
		return mapping.ContainsKey(key2);
	}
}
