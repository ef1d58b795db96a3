// Stand-in for the inspector-dictionary asset: a Dictionary that Unity's inspector can edit.
using System.Collections.Generic;

public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
