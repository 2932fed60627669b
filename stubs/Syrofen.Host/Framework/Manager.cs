// Stand-in host: formatter lookup and choice lists over element managers.
using System.Collections;
using System.Collections.Generic;
using Syrofen.Domain;
using Syrofen.Support.Support;
using Syrofen.Support.Units;

namespace Syrofen.Support.Support
{
    public enum DictionaryEntryExStringType
    {
        None,
        Label
    }

    /// <summary>
    /// A choice: the text shown (Key) and the value stored (Value).
    /// </summary>
    public class DictionaryEntryEx
    {
        public DictionaryEntryEx(string aKey, object aValue) : this(aKey, aValue, DictionaryEntryExStringType.None)
        {
        }

        public DictionaryEntryEx(string aKey, object aValue, DictionaryEntryExStringType aStringType)
        {
            Key = aKey;
            Value = aValue;
        }

        public string Key { get; private set; }
        public object Value { get; private set; }

        public override string ToString()
        {
            return Key;
        }
    }
}

namespace Syrofen.Framework.Manager
{
    public enum ElementIdentifierFormat
    {
        Label,
        ElementID,
        ElementIDAndLabel
    }

    /// <summary>
    /// The formatters by name, each made on first use: six decimals for a rate, three for a
    /// factor, two otherwise; a name with "Percent" shows fractions as percentages.
    /// </summary>
    public class NumericPresentationManager
    {
        private readonly Dictionary<string, NumericFormatter> m_formatters = new Dictionary<string, NumericFormatter>();

        public NumericFormatter this[string aName]
        {
            get
            {
                NumericFormatter formatter;
                if (!m_formatters.TryGetValue(aName ?? string.Empty, out formatter))
                {
                    Unit unit = (aName ?? string.Empty).Contains("Percent") ? Unit.UnitlessPercent : Unit.UnitlessUnit;
                    int decimals = (aName ?? string.Empty).EndsWith("Rate") ? 6 : (aName ?? string.Empty).EndsWith("Factor") ? 3 : 2;
                    formatter = new NumericFormatter(m_formatters.Count, aName, unit, "f", decimals, unit, unit, false, aName);
                    m_formatters[aName ?? string.Empty] = formatter;
                }
                return formatter;
            }
        }
    }

    /// <summary>
    /// The elements of a manager as choices, after an optional none entry.
    /// </summary>
    public class ModelingElementManagerWrapper
    {
        private readonly IModelingElementManager m_manager;
        private readonly DictionaryEntryEx m_noneEntry;
        private readonly ElementIdentifierFormat m_format;

        public ModelingElementManagerWrapper(IModelingElementManager aManager, bool aIncludeNone, ElementIdentifierFormat aFormat)
            : this(aManager, aIncludeNone, new DictionaryEntryEx(TextManager.Current["noneWithBrackets"], 0), aFormat)
        {
        }

        public ModelingElementManagerWrapper(IModelingElementManager aManager, bool aIncludeNone, DictionaryEntryEx aNoneEntry, ElementIdentifierFormat aFormat)
        {
            m_manager = aManager;
            m_noneEntry = aIncludeNone ? aNoneEntry : null;
            m_format = aFormat;
        }

        public IList AvailableChoices(object aFieldDefinition, int aId)
        {
            ArrayList choices = new ArrayList();
            if (m_noneEntry != null)
            {
                choices.Add(m_noneEntry);
            }
            IField label = m_manager.ModelingElementField("Label");
            foreach (int id in m_manager.ElementIDs())
            {
                string text = m_format == ElementIdentifierFormat.ElementID ? id.ToString()
                    : m_format == ElementIdentifierFormat.ElementIDAndLabel ? id + " : " + label.GetValue(id) : (string)label.GetValue(id);
                choices.Add(new DictionaryEntryEx(text, id));
            }
            return choices;
        }
    }
}

namespace Syrofen.Domain
{
    public static class UntitledNameLibrary
    {
        /// <summary>
        /// "prefix - n" with the first n from 1 that no element of the manager is labelled with.
        /// </summary>
        public static string NewElementLabel(string aPrefix, IModelingElementManager aManager)
        {
            HashSet<string> labels = new HashSet<string>();
            IField label = aManager.ModelingElementField("Label");
            foreach (int id in aManager.ElementIDs())
            {
                labels.Add((string)label.GetValue(id));
            }
            int n = 1;
            while (labels.Contains(aPrefix + " - " + n))
            {
                n++;
            }
            return aPrefix + " - " + n;
        }
    }
}
