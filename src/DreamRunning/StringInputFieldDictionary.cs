/*
 * Fixes the generic SerializableDictionary to string keys and InputField values, as a non-generic
 * type Unity can serialize.
 */
using System;
using UnityEngine.UI;

namespace Zensator.DreamRunning
{
    [Serializable]
    public class StringInputFieldDictionary : SerializableDictionary<string, InputField>
    {
    }
}
