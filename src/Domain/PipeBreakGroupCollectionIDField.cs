/*
 * Read-only integer field whose value for an element ID is that ID itself. The parameterless
 * GetValues covers the element IDs given to the constructor, and GetValues(ids) covers the IDs
 * passed in; both map each ID to itself. SetValue and SetValues do nothing, and the descriptive
 * setters discard input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Syrofen.Domain;
using Syrofen.Support.Library;
using Syrofen.Support.Support;

namespace Syrofen.Water.PipeBreak.Domain
{
    public class PipeBreakGroupCollectionIDField : IField, IEditField
    {
        private IDomainDataSet m_domainDataSet;
        /// <summary>
        /// Element IDs used only by the parameterless GetValues.
        /// </summary>
        private HmIDCollection m_elementIDs;

        public PipeBreakGroupCollectionIDField(IDomainDataSet domainDataSet, HmIDCollection elementIDs)
        {
            m_domainDataSet = domainDataSet;
            m_elementIDs = elementIDs;
        }
        /// <summary>
        /// id is an element ID, which is its own value.
        /// </summary>
        public object GetValue(int id)
        {
            return id;
        }
        public IDictionary GetValues(HmIDCollection ids)
        {
            // Each requested ID maps to itself; ids {3, 7} yields {3: 3, 7: 7}.
            IHmIDToObjectDictionary dictionary = new HmIDToObjectHashtable(ids.Count);
            for (int i = 0; i < ids.Count; i++)
            {
                dictionary[ids[i]] = ids[i];
            }
            return dictionary;
        }
        public IDictionary GetValues()
        {
            // Same identity mapping, over the IDs supplied at construction instead of a caller's
            // list.
            IHmIDToObjectDictionary dictionary = new HmIDToObjectHashtable(ElementIDs.Count);
            for (int i = 0; i < ElementIDs.Count; i++)
            {
                dictionary[ElementIDs[i]] = ElementIDs[i];
            }
            return dictionary;
        }
        /// <summary>
        /// Writes are ignored; the value is always derived from the ID.
        /// </summary>
        public void SetValue(int id, object value)
        { }
        public void SetValues(SetValuesOperation operation, object value)
        { }
        public int Id
        {
            get
            {
                // Fixed ID of 0, the same for every instance.
                return 0;
            }
        }
        public string Notes
        {
            get
            {
                return string.Empty;
            }
            set
            { }
        }
        public string Name
        {
            get
            {
                return "ElementID";
            }
        }
        public FieldDataType FieldDataType
        {
            get
            {
                // Integer matches the int IDs returned by GetValue.
                return FieldDataType.Integer;
            }
        }
        public string Label
        {
            get
            {
                return TextManager.Current[Name];
            }
            set
            { }
        }
        public string Category
        {
            get
            {
                return string.Empty;
            }
            set
            { }
        }
        public object DefaultValue
        {
            get
            {
                // Default value 0, consistent with the Integer data type.
                return 0;
            }
        }
        private IDomainDataSet DomainDataSet
        {
            get
            {
                return m_domainDataSet;
            }
        }

        private HmIDCollection ElementIDs
        {
            get
            {
                return m_elementIDs;
            }
        }
    }
}
