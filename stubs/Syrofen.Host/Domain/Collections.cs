// Stand-in host: the rows of collection fields.
using System.Collections;
using System.Collections.Generic;
using Syrofen.Support.Support;

namespace Syrofen.Domain.Collections
{
    /// <summary>
    /// The rows of a collection field of one element, each row its item fields' values by name.
    /// </summary>
    public class CollectionRows : List<Dictionary<string, object>>
    {
        public CollectionRows Copy()
        {
            CollectionRows copy = new CollectionRows();
            foreach (Dictionary<string, object> row in this)
            {
                copy.Add(new Dictionary<string, object>(row));
            }
            return copy;
        }
    }

    /// <summary>
    /// The rows of one element's collection field; its item fields take the row index as id.
    /// </summary>
    public class CollectionFieldListManager : ICollectionFieldListManager
    {
        private readonly DataSetField m_collectionField;
        private readonly int m_elementID;

        public CollectionFieldListManager(DataSetField aCollectionField, int aElementID)
        {
            m_collectionField = aCollectionField;
            m_elementID = aElementID;
        }

        public CollectionRows Rows
        {
            get
            {
                CollectionRows rows = m_collectionField.FieldType.GetValue(0, m_elementID) as CollectionRows;
                if (rows == null)
                {
                    rows = new CollectionRows();
                    m_collectionField.FieldType.SetValue(0, m_elementID, rows);
                }
                return rows;
            }
        }

        public int Count
        {
            get { return Rows.Count; }
        }

        public IField Field(string aName)
        {
            return new CollectionItemField(this, m_collectionField.DomainDataSet.FieldTypeNamed(aName));
        }

        public int Add()
        {
            Rows.Add(new Dictionary<string, object>());
            return Rows.Count - 1;
        }

        public void Delete(int aIndex)
        {
            Rows.RemoveAt(aIndex);
        }

        public void Clear()
        {
            Rows.Clear();
        }

        private class CollectionItemField : IEditField
        {
            private readonly CollectionFieldListManager m_manager;
            private readonly FieldType m_fieldType;

            public CollectionItemField(CollectionFieldListManager aManager, FieldType aFieldType)
            {
                m_manager = aManager;
                m_fieldType = aFieldType;
            }

            public int Id { get { return 0; } }
            public string Name { get { return m_fieldType.Name; } }
            public string Label { get { return TextManager.Current[Name]; } set { } }
            public string Notes { get { return string.Empty; } set { } }
            public string Category { get { return string.Empty; } set { } }
            public FieldDataType FieldDataType { get { return m_fieldType.DataType; } }
            public object DefaultValue { get { return m_fieldType.DefaultValue; } }

            public object GetValue(int id)
            {
                object value;
                return m_manager.Rows[id].TryGetValue(Name, out value) ? value : DefaultValue;
            }

            public IDictionary GetValues(HmIDCollection ids)
            {
                HmIDToObjectHashtable values = new HmIDToObjectHashtable();
                foreach (int id in ids)
                {
                    values[id] = GetValue(id);
                }
                return values;
            }

            public IDictionary GetValues()
            {
                HmIDCollection ids = new HmIDCollection();
                for (int i = 0; i < m_manager.Count; i++)
                {
                    ids.Add(i);
                }
                return GetValues(ids);
            }

            public void SetValue(int id, object value)
            {
                m_manager.Rows[id][Name] = value;
            }

            public void SetValues(SetValuesOperation operation, object value)
            {
                foreach (int id in operation.Ids)
                {
                    SetValue(id, value);
                }
            }
        }
    }
}
