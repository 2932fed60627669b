// Stand-in host: what the model builder asks of the data set: its elements as domain elements,
// bulk operations, the data source behind it, the fields an element type carries, elements by
// key, and values converted to a field's type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Support.Support;

namespace Syrofen.Domain
{
    public interface IDomainDataSetBulkOperations
    {
        bool IsInBulkOperationState { get; }
        void EnterBulkOperationState();
        void ExitBulkOperationState();
    }

    public enum CompactOperationTask
    {
        UpdateCaches,
        UpdateModelBoundingBox,
        UpdateBoundingBoxCache
    }

    public class CompactOperationContext
    {
        public CompactOperationContext(params CompactOperationTask[] aTasks)
        {
            Tasks = aTasks;
        }

        public CompactOperationTask[] Tasks { get; private set; }
    }

    public interface IDataSourceConnection
    {
        void UpdateCaches(CompactOperationContext aContext);
    }

    /// <summary>
    /// The manager of a data set: the data source it is kept in.
    /// </summary>
    public class DomainDataSetManager
    {
        public DomainDataSetManager(IDataSourceConnection aDataSource)
        {
            DataSource = aDataSource;
        }

        public object DataSource { get; private set; }
    }

    public interface IDomainElement : IModelingElement
    {
        int DomainElementTypeID { get; }
        string Label { get; }
        bool IsUsingDefaultLabel { get; }
    }

    public partial class ModelingElement : IDomainElement
    {
        private readonly IDomainDataSet m_domainDataSet;

        public ModelingElement(IDomainDataSet aDomainDataSet, int aId) : this(aId)
        {
            m_domainDataSet = aDomainDataSet;
        }

        public int DomainElementTypeID
        {
            get { return DomainDataSet.DomainElementTypeID(Id); }
        }

        public string Label
        {
            get { return ((IDomainDataSetSearch)DomainDataSet).GetLabelForDomainElementID(Id); }
        }

        /// <summary>
        /// The data set makes no labels; an element without one has the default (blank) label.
        /// </summary>
        public bool IsUsingDefaultLabel
        {
            get { return string.IsNullOrEmpty(Label); }
        }

        private IDomainDataSet DomainDataSet
        {
            get
            {
                if (m_domainDataSet == null)
                {
                    throw new InvalidOperationException("Element " + Id + " was made without its data set.");
                }
                return m_domainDataSet;
            }
        }
    }

    /// <summary>
    /// A selection set that a sync may be limited to.
    /// </summary>
    public class SelectionSet
    {
        public SelectionSet(int aId)
        {
            Id = aId;
        }

        public int Id { get; private set; }
    }

    public interface IFieldType
    {
        string Name { get; }
        string Label { get; }
        IFieldType CollectionFieldType(string aName);
    }

    public partial class FieldType : IFieldType
    {
        public string Label
        {
            get { return TextManager.Current[Name]; }
        }

        /// <summary>
        /// A column of this collection field.
        /// </summary>
        public IFieldType CollectionFieldType(string aName)
        {
            return new FieldType(aName, FieldKind.CollectionItem, Name, FieldDataType.String, string.Empty, string.Empty);
        }

        /// <summary>
        /// The element type an element id field refers to; the stand-in's fields have none.
        /// </summary>
        public object GetReferenceElementType()
        {
            return null;
        }
    }

    public partial class ElementManager
    {
        /// <summary>
        /// The fields that elements of this type carry: their own and those of every element.
        /// </summary>
        public FieldCollection SupportedFields()
        {
            FieldCollection fields = new FieldCollection();
            foreach (FieldType fieldType in m_domainDataSet.FieldTypes())
            {
                if ((fieldType.ElementType == ElementType || fieldType.ElementType == Domain.ModelingElementType.ModelingElement)
                    && (fieldType.Kind == FieldKind.ModelingElement || fieldType.Kind == FieldKind.Alternative))
                {
                    fields.Add(m_domainDataSet.Field(fieldType.Name));
                }
            }
            return fields;
        }
    }

    public partial class DomainDataSet : IDomainDataSetBulkOperations, IDataSourceConnection
    {
        private DomainDataSetManager m_domainDataSetManager;

        public DomainDataSetManager DomainDataSetManager
        {
            get { return m_domainDataSetManager ?? (m_domainDataSetManager = new DomainDataSetManager(this)); }
        }

        public bool IsInBulkOperationState { get; private set; }

        public void EnterBulkOperationState()
        {
            IsInBulkOperationState = true;
        }

        public void ExitBulkOperationState()
        {
            IsInBulkOperationState = false;
        }

        /// <summary>
        /// The data set is its own data source, in memory: it keeps no caches and no bounding
        /// box, so there is nothing to update.
        /// </summary>
        public void UpdateCaches(CompactOperationContext aContext)
        {
        }
    }
}

namespace Syrofen.Domain.ModelingObjects
{
    public static class HmModelingElement
    {
        /// <summary>
        /// The field holding an element's GIS ids, ";"- or ","-separated.
        /// </summary>
        public const string GISIDCollectionPropertyName = "HMIModelingElementGISIDs";

        public static IList<string> GISIDs(object aValue)
        {
            return Convert.ToString(aValue, CultureInfo.InvariantCulture).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
        }
    }
}

namespace Syrofen.Domain.Utilities
{
    /// <summary>
    /// The elements of one type by the text of a key field (by each GIS id for the GIS id field).
    /// </summary>
    public class ElementKeyMap
    {
        private readonly Dictionary<string, List<int>> m_idsByKey = new Dictionary<string, List<int>>();
        private readonly IDomainDataSet m_domainDataSet;

        public ElementKeyMap(IDomainDataSet aDomainDataSet, int aElementTypeID, string aKeyField)
        {
            m_domainDataSet = aDomainDataSet;
            foreach (int id in aDomainDataSet.DomainElementManager(aElementTypeID).ElementIDs())
            {
                AddElement(new ModelingElement(aDomainDataSet, id), aKeyField);
            }
        }

        public void AddElement(IDomainElement aElement, IField aKeyField)
        {
            AddElement(aElement, aKeyField.Name);
        }

        public void AddElement(IDomainElement aElement, string aKeyField)
        {
            foreach (string key in KeysOf(aElement.Id, aKeyField))
            {
                List<int> ids;
                if (!m_idsByKey.TryGetValue(key, out ids))
                {
                    m_idsByKey[key] = ids = new List<int>();
                }
                if (!ids.Contains(aElement.Id))
                {
                    ids.Add(aElement.Id);
                }
            }
        }

        public void RemoveElement(int aId)
        {
            foreach (List<int> ids in m_idsByKey.Values)
            {
                ids.Remove(aId);
            }
        }

        public IList<int> Find(string aKey)
        {
            List<int> ids;
            return m_idsByKey.TryGetValue(aKey, out ids) ? ids.Where(m_domainDataSet.Exists).ToList() : new List<int>();
        }

        private IEnumerable<string> KeysOf(int aId, string aKeyField)
        {
            object value = m_domainDataSet.DomainElementManager(m_domainDataSet.DomainElementTypeID(aId)).ModelingElementField(aKeyField).GetValue(aId);
            return aKeyField == HmModelingElement.GISIDCollectionPropertyName
                ? HmModelingElement.GISIDs(value)
                : new[] { Convert.ToString(value, CultureInfo.InvariantCulture) };
        }
    }
}

namespace Syrofen.Domain.FieldValidation
{
    /// <summary>
    /// Converts a source value to a field's data type; text is read in the invariant culture.
    /// Throws FormatException when the value does not fit the type.
    /// </summary>
    public static class FieldValueConverter
    {
        public static object Convert(object aValue, FieldDataType aDataType)
        {
            string text = aValue as string;
            switch (aDataType)
            {
                case FieldDataType.Integer:
                case FieldDataType.Reference:
                case FieldDataType.Enumerated:
                case FieldDataType.ElementID:
                case FieldDataType.DomainElementReference:
                    return (int)Math.Round(ToDouble(aValue));
                case FieldDataType.Double:
                    return ToDouble(aValue);
                case FieldDataType.Boolean:
                    if (text != null)
                    {
                        string trimmed = text.Trim().ToLowerInvariant();
                        if (trimmed == "true" || trimmed == "yes" || trimmed == "1")
                        {
                            return true;
                        }
                        if (trimmed == "false" || trimmed == "no" || trimmed == "0")
                        {
                            return false;
                        }
                        throw new FormatException(text);
                    }
                    return aValue is bool ? aValue : ToDouble(aValue) != 0;
                case FieldDataType.DateTime:
                    return text != null ? DateTime.Parse(text, CultureInfo.InvariantCulture) : System.Convert.ToDateTime(aValue, CultureInfo.InvariantCulture);
                default:
                    return System.Convert.ToString(aValue, CultureInfo.InvariantCulture);
            }
        }

        private static double ToDouble(object aValue)
        {
            string text = aValue as string;
            return text != null ? double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture) : System.Convert.ToDouble(aValue, CultureInfo.InvariantCulture);
        }
    }
}
