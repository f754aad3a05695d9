// Stand-in for the Infragistics shared types (stubs/Infragistics): the keyed item and keyed collection that the stand-in's columns, cells, groups and tabs share, written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Shared
{
	/// <summary>An item with a Key, which its collection matches ignoring case.</summary>
	public abstract class KeyedItem
	{
		public string Key { get; internal set; }

		public override string ToString() => Key;
	}

	/// <summary>A list of keyed items, reachable by position and by key (ignoring case).</summary>
	public class KeyedItemCollection<T> : IEnumerable<T> where T : KeyedItem
	{
		internal List<T> List = new List<T>();

		public int Count => List.Count;
		public T this[int index] => List[index];

		/// <summary>Throws KeyNotFoundException when no item has the key.</summary>
		public T this[string key]
		{
			get
			{
				int i = List.FindIndex(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
				if (i < 0)
				{
					throw new KeyNotFoundException("Key not found: '" + key + "'.");
				}
				return List[i];
			}
		}

		public bool Exists(string key) => List.Exists(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
		public IEnumerator<T> GetEnumerator() => List.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
