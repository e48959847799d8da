/*
 * Key-value map stored as two parallel lists so Unity can serialize it. Index i of keys pairs with
 * index i of prefabs, and Set and Unset keep both lists the same length. Lookups are linear
 * IndexOf scans that use the first matching key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SerializableDictionary<K, V>
{
	public List<K> keys 		= new List<K>();
	public List<V> prefabs 		= new List<V>();

	public void Clear()
	{
		keys.Clear();
		prefabs.Clear();
	}
	
	public V Get(K key)
	{
		int index = keys.IndexOf(key);
		if(index >= 0)
		{
			return prefabs[index];
		}

		// A missing key yields default(V), such as null for reference types, so an absent key and
		// a stored default look the same.
		return default(V);
	}

	public void Set(K key, V value)
	{
		int index = keys.IndexOf(key);
		
		if(index >= 0)
		{
			prefabs[index] = value;
		}
		else
		{
			keys.Add(key);
			prefabs.Add(value);	
		}
	}

	public void Unset(K key)
	{
		int index = keys.IndexOf(key);

		if(index >= 0)
		{
			keys.RemoveAt(index);
			prefabs.RemoveAt(index);	
		}
	}

	public Dictionary<K, V> ToDictionary()
	{
		Dictionary<K, V> dict = new Dictionary<K, V>();
		int count = keys.Count;
		// Walks from the end, so if the lists were edited to hold a duplicate key, the earliest
		// entry is written last and wins, matching Get.
		while(--count >= 0)
		{
			dict[keys[count]] = prefabs[count];
		}
		return dict;
	}

	public K[] Keys
	{
		get
		{
			return keys.ToArray();
		}
	}
	public V[] Values
	{
		get
		{
			return prefabs.ToArray();
		}
	}
	int Count
	{
		get
		{
			return keys.Count;
		}
	}
}
