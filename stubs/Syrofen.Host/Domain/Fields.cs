// Stand-in host: field definitions and the fields that read and write them in the data set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Syrofen.Support.Support;
using Syrofen.Support.Units;

namespace Syrofen.Domain
{
    public enum FieldKind
    {
        ModelingElement,
        Alternative,
        SupportElement,
        SystemRecord,
        Result,
        CollectionItem
    }

    /// <summary>
    /// One field of the schema: its name, owner, data type, default and formatter, and the values
    /// stored for it, one a (context, element) pair. The context is the alternative of an
    /// alternative field, the scenario of a result field, and 0 otherwise.
    /// </summary>
    public partial class FieldType
    {
        private readonly Dictionary<long, object> m_values = new Dictionary<long, object>();

        public FieldType(string aName, FieldKind aKind, string aOwner, FieldDataType aDataType, string aDefaultValue, string aNumericFormatterName)
        {
            Name = aName;
            Kind = aKind;
            Owner = aOwner;
            DataType = aDataType;
            NumericFormatterName = aNumericFormatterName;
            DefaultValue = aKind == FieldKind.Result ? double.NaN : Convert(aDefaultValue ?? string.Empty);
        }

        public string Name { get; private set; }
        public FieldKind Kind { get; private set; }
        public string Owner { get; private set; }
        public FieldDataType DataType { get; private set; }
        public object DefaultValue { get; private set; }
        public string NumericFormatterName { get; private set; }

        /// <summary>
        /// The element type whose elements carry this field (0 for every element).
        /// </summary>
        public ModelingElementType ElementType { get; set; }

        public bool TryGetValue(int aContext, int aId, out object aValue)
        {
            return m_values.TryGetValue(Key(aContext, aId), out aValue);
        }

        /// <summary>
        /// The stored value, else the default; a collection's default is a new empty one.
        /// </summary>
        public object GetValue(int aContext, int aId)
        {
            object value;
            if (TryGetValue(aContext, aId, out value))
            {
                return value;
            }
            return DataType == FieldDataType.Collection && Kind == FieldKind.ModelingElement ? new HmIDCollection() : DefaultValue;
        }

        public void SetValue(int aContext, int aId, object aValue)
        {
            m_values[Key(aContext, aId)] = aValue is string && DataType != FieldDataType.String ? Convert((string)aValue) : aValue;
        }

        public void ClearValue(int aContext, int aId)
        {
            m_values.Remove(Key(aContext, aId));
        }

        /// <summary>
        /// The stored (context, element, value) triples.
        /// </summary>
        public IEnumerable<KeyValuePair<long, object>> StoredValues()
        {
            return m_values;
        }

        public static int ContextOf(long aKey)
        {
            return (int)(aKey >> 32);
        }

        public static int IdOf(long aKey)
        {
            return (int)(aKey & 0xFFFFFFFF);
        }

        /// <summary>
        /// Reads a value of this field's data type from its invariant text.
        /// </summary>
        public object Convert(string aText)
        {
            switch (DataType)
            {
                case FieldDataType.Integer:
                case FieldDataType.Reference:
                case FieldDataType.Enumerated:
                    return aText.Length == 0 ? 0 : (int)double.Parse(aText, CultureInfo.InvariantCulture);
                case FieldDataType.Double:
                    return aText.Length == 0 ? 0d : double.Parse(aText, CultureInfo.InvariantCulture);
                case FieldDataType.Boolean:
                    return aText.Length != 0 && (aText == "1" || bool.Parse(aText));
                case FieldDataType.String:
                    return aText;
                default:
                    return null;
            }
        }

        public static string ToText(object aValue)
        {
            return System.Convert.ToString(aValue, CultureInfo.InvariantCulture);
        }

        private static long Key(int aContext, int aId)
        {
            return ((long)aContext << 32) | (uint)aId;
        }
    }

    /// <summary>
    /// A field of the data set: reads and writes its field type in the context that the
    /// resolver gives (an alternative or a scenario), or in a fixed one.
    /// </summary>
    public class DataSetField : IEditField, IUnitizedField, IResultNonTimeVariantField, IDomainField, IAlternativeField
    {
        private readonly DomainDataSet m_domainDataSet;
        private readonly FieldType m_fieldType;
        private Func<int> m_context;
        private UnitConversionManager.UnitIndex m_workingUnitIndex = UnitConversionManager.UnitIndex.fldUnitless;

        public DataSetField(DomainDataSet aDomainDataSet, FieldType aFieldType, Func<int> aContext)
        {
            m_domainDataSet = aDomainDataSet;
            m_fieldType = aFieldType;
            m_context = aContext;
        }

        public FieldType FieldType
        {
            get { return m_fieldType; }
        }

        public DomainDataSet DomainDataSet
        {
            get { return m_domainDataSet; }
        }

        public int Id
        {
            get { return m_domainDataSet.FieldID(m_fieldType); }
        }

        /// <summary>
        /// The alternative (or scenario) read and written; setting it fixes the context.
        /// </summary>
        public int ActiveAlternativeID
        {
            get { return m_context(); }
            set { m_context = () => value; }
        }

        public string Name
        {
            get { return m_fieldType.Name; }
        }

        public string Label
        {
            get { return TextManager.Current[Name]; }
            set { }
        }

        public string Notes
        {
            get { return string.Empty; }
            set { }
        }

        public string Category
        {
            get { return string.Empty; }
            set { }
        }

        public FieldDataType FieldDataType
        {
            get { return m_fieldType.DataType; }
        }

        public object DefaultValue
        {
            get { return m_fieldType.DefaultValue; }
        }

        public UnitConversionManager.UnitIndex StorageUnitIndex
        {
            get { return UnitConversionManager.UnitIndex.fldUnitless; }
        }

        public UnitConversionManager.UnitIndex WorkingUnitIndex
        {
            get { return m_workingUnitIndex; }
            set { m_workingUnitIndex = value; }
        }

        public object GetValue(int id)
        {
            return GetValue(id, m_context());
        }

        public object GetValue(int id, int context)
        {
            if (Name == "ElementID")
            {
                return id;
            }
            if (m_fieldType.DataType == FieldDataType.Collection && m_fieldType.Kind == FieldKind.SupportElement)
            {
                return new Collections.CollectionFieldListManager(this, id);
            }
            return m_fieldType.GetValue(context, id);
        }

        public double GetDoubleValue(int id)
        {
            return Convert.ToDouble(GetValue(id), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A result field lists only the ids that have a result.
        /// </summary>
        public IDictionary GetValues(HmIDCollection ids)
        {
            int context = m_context();
            HmIDToObjectHashtable values = new HmIDToObjectHashtable(ids.Count);
            foreach (int id in ids)
            {
                object value;
                if (m_fieldType.Kind != FieldKind.Result)
                {
                    values[id] = GetValue(id, context);
                }
                else if (m_fieldType.TryGetValue(context, id, out value))
                {
                    values[id] = value;
                }
            }
            return values;
        }

        public IDictionary GetValues()
        {
            return GetValues(m_domainDataSet.ElementIDs(m_fieldType.ElementType));
        }

        public void SetValue(int id, object value)
        {
            m_fieldType.SetValue(m_context(), id, value);
            m_domainDataSet.OnFieldValueChanged(this, id);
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
