using System;
using System.Collections.Generic;

#region Nonpublic classes	
/// <summary>
/// Keeps two dictionaries that mirror each other; every change must touch both so each value maps
/// back to exactly one key.
/// </summary>
internal sealed class BiDictionary<T0, T1> : IDictionary<T0, T1>
{
	private Dictionary<T0, T1> forwardMap;
	private Dictionary<T1, T0> reverseMap;

	#region Static methods
	/// <summary>Generic method to reverse a Dictionary</summary>
	/// <typeparam name="T0">The type of the keys in the Dictionary being reversed</typeparam>
	/// <typeparam name="T1">The type of the values in the Dictionary being reversed</typeparam>
	/// <param name="map">The forward map that will be reversed</param>
	/// <returns>A Dictionary where each key is the value of the original, and each value is the key of the original Dictionary</returns>
	static public IDictionary<T1, T0> Invert(IDictionary<T0, T1> map)
	{
		// Create the ReverseMap
		Dictionary<T1, T0> reverseMap = new Dictionary<T1, T0>(map.Count);

		// Step through the forward map
		foreach (T0 key in map.Keys)
		{
			// Insert the reversed mapping
			reverseMap.Add(map[key], key);
		}
		
		// Return the reverseMap
		return reverseMap;
	}
	#endregion

	#region Constructors and Properties
	public BiDictionary()
	{
		forwardMap = new Dictionary<T0, T1>();
		reverseMap = new Dictionary<T1, T0>();
	}

	public BiDictionary(int capacity)
	{
		forwardMap = new Dictionary<T0, T1>(capacity);
		reverseMap = new Dictionary<T1, T0>(capacity);
	}

	public BiDictionary(Dictionary<T0, T1> forwardMap)
	{
		this.forwardMap = new Dictionary<T0, T1>(forwardMap);

		reverseMap = new Dictionary<T1, T0>(forwardMap.Count);

		// A value shared by two keys makes Add throw, so the source must map one-to-one.
		foreach (T0 key in forwardMap.Keys)
		{
			reverseMap.Add(forwardMap[key], key);
		}
	}

	public BiDictionary<T1, T0> Reverse()
	{
		return new BiDictionary<T1, T0>(reverseMap);
	}
	#endregion

	#region IDictionary<T0,T1> Members
	//return the value of specified key
	public T1 this[T0 key]
	{
		get
		{
			return forwardMap[key];
		}
		set
		{	// Add/modify both maps
			T1 oldValue;
			// An existing key's old value is dropped from the reverse map first, so a stale value
			// never keeps pointing at this key.
			if (forwardMap.TryGetValue(key, out oldValue))
			{
				reverseMap.Remove(oldValue);
			}
			T0 otherKey;
			if (reverseMap.TryGetValue(value, out otherKey))
			{
				forwardMap.Remove(otherKey);
			}
			forwardMap[key] = value;
			// If the value already belonged to another key, that key was dropped from the forward
			// map above, so the value maps back to this key alone.
			reverseMap[value] = key;
		}
	}

	public T0 GetKeyByValue(T1 key)
	{
		return reverseMap[key];
	}

	public T1 GetValueByKey(T0 key)
	{
		return forwardMap[key];
	}

	/// <summary>Adds an element with the provided key and value to the bidirectional Dictionary</summary>
	/// <param name="key">The object to use as the key in the forward map of the element to add.</param>
	/// <param name="value">The object to use as the value in the forward map of the element to add.</param>
	/// <exception cref="T:System.ArgumentException">key already exists in the bidirectional Dictionary.</exception>
	public void Add(T0 key, T1 value)
	{
		// Add key-value to the forward map
		forwardMap.Add(key, value);

		// Reverse key-value and add to the reverse map
		reverseMap.Add(value, key);
	}

	//return true if the ForwardMap contains the specified key.
	public bool ContainsKey(T0 key)
	{
		return forwardMap.ContainsKey(key);
	}

	public bool ContainsValue(T1 key)
	{
		return reverseMap.ContainsKey(key);
	}

	//return the list of keys
	public ICollection<T0> Keys
	{
		get
		{
			return forwardMap.Keys;
		}
	}

	//remove the specified key from the Dictionary
	public bool Remove(T0 key)
	{
		//check if the specified key is present
		if (forwardMap.ContainsKey(key))
		{
			T1 value = forwardMap[key];

			forwardMap.Remove(key);
			reverseMap.Remove(value);

			return true;
		}

		return false;
	}

	public bool TryGetValue(T0 key, out T1 value)
	{
		return forwardMap.TryGetValue(key, out value);
	}

	public ICollection<T1> Values
	{
		get
		{
			// Values come from the reverse map's keys, so their order may differ from Keys.
			return reverseMap.Keys;
		}
	}

	#endregion

	#region ICollection<KeyValuePair<T0,T1>> Members

	public void Add(KeyValuePair<T0, T1> item)
	{
		forwardMap.Add(item.Key, item.Value);
		reverseMap.Add(item.Value, item.Key);
	}

	public void Clear()
	{
		forwardMap.Clear();
		reverseMap.Clear();
	}

	public bool Contains(KeyValuePair<T0, T1> item)
	{
		return ((ICollection<KeyValuePair<T0, T1>>)forwardMap).Contains(item);
	}

	public void CopyTo(KeyValuePair<T0, T1>[] array, int arrayIndex)
	{
		((ICollection<KeyValuePair<T0, T1>>)forwardMap).CopyTo(array, arrayIndex);
	}

	public int Count
	{
		get
		{
			return forwardMap.Count;
		}
	}

	public bool IsReadOnly
	{
		get
		{
			return false;
		}
	}

	public bool Remove(KeyValuePair<T0, T1> item)
	{
		if (!Contains(item)) return false;
		bool result = forwardMap.Remove(item.Key);
		reverseMap.Remove(item.Value);
	
		return result;
	}

	#endregion

	#region IEnumerable<KeyValuePair<T0,T1>> Members

	public IEnumerator<KeyValuePair<T0, T1>> GetEnumerator()
	{
		return forwardMap.GetEnumerator();
	}

	#endregion

	#region IEnumerable Members

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
	#endregion
}

/// <summary>
/// Binary min-heap in a list: the smallest item under the comparer sits at index 0.
/// </summary>
internal sealed class PriorityQueue<T0>
{
	private readonly IComparer<T0> comparer;
	private readonly List<T0> nodes;
	/// <summary>
	/// Always equals nodes.Count; both are changed together.
	/// </summary>
	private int usedNodes;

	public PriorityQueue()
		: this(16)
	{
	}

	public PriorityQueue(int initialCapacity)
		: this(initialCapacity, Comparer<T0>.Default)
	{
	}

	public PriorityQueue(IComparer<T0> comparer)
		: this(16, comparer)
	{
	}

	public PriorityQueue(int initialCapacity, IComparer<T0> comparer)
	{
		nodes = new List<T0>(initialCapacity);
		this.comparer = comparer;
	}

	public void Enqueue(T0 element)
	{
		nodes.Add(element);
		usedNodes++;

		// bubble the element up to its correct position
		int n = usedNodes - 1;

		while (n > 0)
		{
			int parent = GetParentNodeIndex(n);

			T0 test0 = nodes[parent];
			T0 test1 = nodes[n];

			// Only a strictly smaller parent stops the climb, so an equal element moves above its
			// equal parent; order among equal items is not kept.
			if (comparer.Compare(test0, test1) < 0) break;

			nodes[parent] = test1;
			nodes[n] = test0;
						
			n = parent;
		}
	}

	/// <summary>
	/// Calling this on an empty queue throws, as nodes[0] does not exist.
	/// </summary>
	public T0 Dequeue()
	{
		// the top node is the return value
		T0 result = nodes[0];

		// the last node moves to the top
		nodes[0] = nodes[usedNodes - 1];
		// The last slot is removed after copying it to the top; with one item left, the copy and
		// the removal hit the same slot and the list ends up empty.
		nodes.RemoveAt(usedNodes - 1);
		usedNodes--;

		// bubble the new top node down to its correct position
		int index = 0;
		// Each step swaps with the smaller child, so after the loop every parent is no larger than
		// its children. Example: heap 1,3,2 -> Dequeue returns 1, 2 moves to the top, 3 is its
		// only child, loop stops.
		while (index < usedNodes)
		{
			int child = GetChildNodeIndex(index);

			if (child >= usedNodes) break;

			T0 test0 = nodes[index];
			T0 test1 = nodes[child];

			if (comparer.Compare(test0, test1) < 0) break;

			nodes[child] = test0;
			nodes[index] = test1;

			index = child;
		}

		return result;
	}

	private int GetParentNodeIndex(int i)
	{
		// Children of i sit at 2i+1 and 2i+2, so both give (i-1)/2; e.g. 5 and 6 -> 2.
		return ((i - 1) / 2);
	}

	private int GetChildNodeIndex(int i)
	{
		// first child node
		int result = 2 * i + 1;

		// test if there is also a second child node for the given index
		if (result >= usedNodes - 1) return result;

		// return the smaller one
		if (comparer.Compare(nodes[result], nodes[result + 1]) > 0)
		{
			result++;
		}

		return result;
	}
	public int Count
	{
		get { return usedNodes; }
	}
}
#endregion
