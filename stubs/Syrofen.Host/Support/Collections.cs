// Stand-in host: the host framework's id collections and id-keyed dictionaries.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Syrofen.Support.Support
{
    public interface IField
    {
        int Id { get; }
        string Name { get; }
        string Label { get; set; }
        string Notes { get; set; }
        string Category { get; set; }
        FieldDataType FieldDataType { get; }
        object GetValue(int id);
        IDictionary GetValues(HmIDCollection ids);
        IDictionary GetValues();
    }

    /// <summary>
    /// Ids whose reading may be put off until they are used.
    /// </summary>
    public interface IHmIDDelayedCollection
    {
        int Count { get; }
    }

    /// <summary>
    /// A list of element ids.
    /// </summary>
    public class HmIDCollection : List<int>, IDisposable, IHmIDDelayedCollection
    {
        public HmIDCollection()
        {
        }

        public HmIDCollection(int aCapacity) : base(aCapacity)
        {
        }

        public HmIDCollection(IEnumerable<int> aIds) : base(aIds)
        {
        }

        public void Dispose()
        {
        }
    }

    public interface IHmIDToObjectDictionaryEnumerator : IDictionaryEnumerator
    {
    }

    public interface IHmIDToObjectDictionary : IDictionary
    {
        new IHmIDToObjectDictionaryEnumerator GetEnumerator();
    }

    public interface IHmIDToDoubleDictionaryEnumerator : IDictionaryEnumerator
    {
        double DoubleValue { get; }
    }

    public interface IHmIDToDoubleDictionary : IDictionary
    {
        new IHmIDToDoubleDictionaryEnumerator GetEnumerator();
    }

    /// <summary>
    /// Id-keyed dictionary of objects, and of doubles, in the order the ids were added.
    /// </summary>
    public class HmIDToObjectHashtable : IHmIDToObjectDictionary, IHmIDToDoubleDictionary
    {
        private readonly List<int> m_keys = new List<int>();
        private readonly Dictionary<int, object> m_values = new Dictionary<int, object>();

        public HmIDToObjectHashtable()
        {
        }

        public HmIDToObjectHashtable(int aCapacity)
        {
        }

        public object this[object key]
        {
            get
            {
                object value;
                return m_values.TryGetValue((int)key, out value) ? value : null;
            }
            set
            {
                if (!m_values.ContainsKey((int)key))
                {
                    m_keys.Add((int)key);
                }
                m_values[(int)key] = value;
            }
        }

        public ICollection Keys { get { return m_keys.ToArray(); } }
        public ICollection Values { get { return m_keys.ConvertAll(k => m_values[k]).ToArray(); } }
        public bool ContainsValue(object aValue)
        {
            foreach (object value in m_values.Values)
            {
                if (Equals(value, aValue))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return false; } }
        public int Count { get { return m_keys.Count; } }
        public object SyncRoot { get { return this; } }
        public bool IsSynchronized { get { return false; } }

        /// <summary>
        /// Adding a key that is already present overwrites its value in this stub, while
        /// Hashtable.Add, like the IDictionary contract, throws ArgumentException.
        /// </summary>
        public void Add(object key, object value)
        {
            this[key] = value;
        }

        public void Clear()
        {
            m_keys.Clear();
            m_values.Clear();
        }

        public bool Contains(object key)
        {
            return m_values.ContainsKey((int)key);
        }

        public void Remove(object key)
        {
            m_keys.Remove((int)key);
            m_values.Remove((int)key);
        }

        public void CopyTo(Array array, int index)
        {
            foreach (int key in m_keys)
            {
                array.SetValue(new DictionaryEntry(key, m_values[key]), index++);
            }
        }

        private Enumerator NewEnumerator()
        {
            return new Enumerator(this);
        }

        IHmIDToObjectDictionaryEnumerator IHmIDToObjectDictionary.GetEnumerator() { return NewEnumerator(); }
        IHmIDToDoubleDictionaryEnumerator IHmIDToDoubleDictionary.GetEnumerator() { return NewEnumerator(); }
        IDictionaryEnumerator IDictionary.GetEnumerator() { return NewEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return NewEnumerator(); }

        private class Enumerator : IHmIDToObjectDictionaryEnumerator, IHmIDToDoubleDictionaryEnumerator
        {
            private readonly HmIDToObjectHashtable m_table;
            private int m_index = -1;

            public Enumerator(HmIDToObjectHashtable aTable)
            {
                m_table = aTable;
            }

            public object Key { get { return m_table.m_keys[m_index]; } }
            public object Value { get { return m_table.m_values[m_table.m_keys[m_index]]; } }
            public double DoubleValue { get { return Convert.ToDouble(Value); } }
            public DictionaryEntry Entry { get { return new DictionaryEntry(Key, Value); } }
            public object Current { get { return Entry; } }

            public bool MoveNext()
            {
                return ++m_index < m_table.m_keys.Count;
            }

            public void Reset()
            {
                m_index = -1;
            }
        }
    }

    public enum FieldDataType
    {
        Integer,
        Double,
        String,
        Boolean,
        DateTime,
        Enumerated,
        Reference,
        Collection,
        GenericFieldDataTypeCollection,
        ElementID,
        StringNoEmptyString,
        DomainElementReference,
        UInt32,
        ModelingElementID,
        DomainElementID,
        GeoCoordinateCollection,
        SInt32 = Integer
    }

    /// <summary>
    /// Fields, in the order added.
    /// </summary>
    public class FieldCollection : List<IField>
    {
        public FieldCollection Clone()
        {
            FieldCollection fields = new FieldCollection();
            fields.AddRange(this);
            return fields;
        }
    }

    /// <summary>
    /// Two values, named First/Second or Key/Value; equal when both are equal.
    /// </summary>
    public class Pair
    {
        public Pair(object aFirst, object aSecond)
        {
            First = aFirst;
            Second = aSecond;
        }

        public object First { get; set; }
        public object Second { get; set; }
        public object Key { get { return First; } }
        public object Value { get { return Second; } }

        public override bool Equals(object obj)
        {
            Pair other = obj as Pair;
            return other != null && Equals(First, other.First) && Equals(Second, other.Second);
        }

        public override int GetHashCode()
        {
            return (First == null ? 0 : First.GetHashCode()) ^ (Second == null ? 0 : Second.GetHashCode() * 31);
        }
    }

    /// <summary>
    /// A bulk write: the same value for the ids listed.
    /// </summary>
    public class SetValuesOperation
    {
        public HmIDCollection Ids = new HmIDCollection();
    }
}

namespace Syrofen.Support.Library
{
    public static class DisposeLibrary
    {
        public static void SafeDispose<T>(ref T aObject) where T : class
        {
            IDisposable disposable = aObject as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            aObject = null;
        }
    }
}
