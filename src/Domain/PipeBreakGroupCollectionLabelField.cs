/*
 * Read-only string field giving the label of each element ID by delegating to the shared
 * modeling-element Label field. The parameterless GetValues covers the element IDs given to the
 * constructor, and GetValues(ids) covers the IDs passed in; both call GetValue once per ID. The
 * Label field is fetched from the field manager on first use and cached for later calls. Writes
 * and descriptive setters do nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Syrofen.Domain;
using Syrofen.Support.Library;
using Syrofen.Support.Support;

namespace Syrofen.Water.PipeBreak.Domain
{
    public class PipeBreakGroupCollectionLabelField : IField, IEditField
    {
        private IDomainDataSet m_domainDataSet;
        /// <summary>
        /// Element IDs used only by the parameterless GetValues.
        /// </summary>
        private HmIDCollection m_elementIDs;

        public PipeBreakGroupCollectionLabelField(IDomainDataSet domainDataSet, HmIDCollection elementIDs)
        {
            m_domainDataSet = domainDataSet;
            m_elementIDs = elementIDs;
        }
        /// <summary>
        /// Here id is an element ID, as in the ID field. The label comes from the shared
        /// modeling-element label field.
        /// </summary>
        public object GetValue(int id)
        {
            return LabelField.GetValue(id);
        }
        public IDictionary GetValues(HmIDCollection ids)
        {
            IHmIDToObjectDictionary dictionary = new HmIDToObjectHashtable(ids.Count);
            for (int i = 0; i < ids.Count; i++)
            {
                // One label lookup per requested ID, keyed by that ID.
                dictionary[ids[i]] = GetValue(ids[i]);
            }
            return dictionary;
        }
        public IDictionary GetValues()
        {
            IHmIDToObjectDictionary dictionary = new HmIDToObjectHashtable(ElementIDs.Count);
            for (int i = 0; i < ElementIDs.Count; i++)
            {
                // Same per-ID lookup, over the IDs supplied at construction.
                dictionary[ElementIDs[i]] = GetValue(ElementIDs[i]);
            }
            return dictionary;
        }
        /// <summary>
        /// Labels cannot be edited through this field; writes are ignored.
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
                return "Label";
            }
        }
        public FieldDataType FieldDataType
        {
            get
            {
                // String matches the labels returned by GetValue, with an empty string as default.
                return FieldDataType.String;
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
                return string.Empty;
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
        private IField LabelField
        {
            get
            {
                // Lazy lookup: the Label field for ModelingElementType.ModelingElement with type 0
                // is fetched on the first read and reused afterwards.
                if (m_fieldLabel == null)
                {
                    m_fieldLabel = DomainDataSet.FieldManager.ModelingElementField("Label", ModelingElementType.ModelingElement, 0);
                }
                return m_fieldLabel;
            }
        }
        /// <summary>
        /// Cache for LabelField; null until that property is first read.
        /// </summary>
        private IField m_fieldLabel;
    }
}
