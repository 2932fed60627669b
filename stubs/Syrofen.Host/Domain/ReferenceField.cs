// Stand-in host: a field whose values are ids of other elements.
using System.Collections;
using Syrofen.Support.Support;

namespace Syrofen.Domain.ModelingObjects
{
    /// <summary>
    /// Wraps an id-valued field; a missing reference reads and writes as 0.
    /// </summary>
    public class ReferenceField : IEditField
    {
        private readonly IEditField m_field;

        public ReferenceField(IEditField aField)
        {
            m_field = aField;
        }

        public int Id { get { return m_field.Id; } }
        public string Name { get { return m_field.Name; } }
        public string Label { get { return m_field.Label; } set { } }
        public string Notes { get { return m_field.Notes; } set { } }
        public string Category { get { return m_field.Category; } set { } }
        public FieldDataType FieldDataType { get { return FieldDataType.Reference; } }
        public object DefaultValue { get { return 0; } }

        public object GetValue(int id)
        {
            return m_field.GetValue(id) ?? 0;
        }

        public IDictionary GetValues(HmIDCollection ids)
        {
            return m_field.GetValues(ids);
        }

        public IDictionary GetValues()
        {
            return m_field.GetValues();
        }

        public void SetValue(int id, object value)
        {
            m_field.SetValue(id, value ?? 0);
        }

        public void SetValues(SetValuesOperation operation, object value)
        {
            m_field.SetValues(operation, value ?? 0);
        }
    }
}
