// Stand-in host: filter and sort contexts that element managers select ids with.
using System;
using System.Collections;
using System.Collections.Generic;
using Syrofen.Support.Support;

namespace Syrofen.Domain
{
    public class FilterContext
    {
        public FilterContext(IField aField, ComparisonOperator aComparisonOperator, object aValue, int aAlternativeID)
        {
            Field = aField;
            ComparisonOperator = aComparisonOperator;
            Value = aValue;
            AlternativeID = aAlternativeID;
        }

        public IField Field { get; private set; }
        public ComparisonOperator ComparisonOperator { get; private set; }
        public object Value { get; private set; }
        public int AlternativeID { get; private set; }

        /// <summary>
        /// True when a value of the field meets the comparison.
        /// </summary>
        public bool Accepts(object aValue)
        {
            int comparison = Compare(aValue, Value);
            switch (ComparisonOperator)
            {
                case ComparisonOperator.EqualTo: return comparison == 0;
                case ComparisonOperator.NotEqualTo: return comparison != 0;
                case ComparisonOperator.LessThan: return comparison < 0;
                default: return comparison > 0;
            }
        }

        internal static int Compare(object aLeft, object aRight)
        {
            if (aLeft == null || aRight == null)
            {
                return (aLeft == null ? 0 : 1) - (aRight == null ? 0 : 1);
            }
            if (aLeft is string || aRight is string)
            {
                return string.Compare(aLeft.ToString(), aRight.ToString(), StringComparison.CurrentCultureIgnoreCase);
            }
            if (aLeft is bool || aRight is bool)
            {
                return Convert.ToBoolean(aLeft).CompareTo(Convert.ToBoolean(aRight));
            }
            return Convert.ToDouble(aLeft).CompareTo(Convert.ToDouble(aRight));
        }
    }

    public class FilterContextCollection : List<FilterContext>
    {
        /// <summary>
        /// The ids the filter runs over; null for every element.
        /// </summary>
        public HmIDCollection IdsToFilter { get; set; }
        public System.Collections.IDictionary AdditionalFilterStringToFieldsMap { get; set; }
        public string AdditionalFilterSQL { get; set; }

        public FilterContextCollection()
        {
        }

        public FilterContextCollection(int aCapacity) : base(aCapacity)
        {
        }

        public void Add(IField aField, ComparisonOperator aComparisonOperator, object aValue)
        {
            Add(new FilterContext(aField, aComparisonOperator, aValue, 0));
        }
    }

    public class SortContext
    {
        public SortContext(IField aField, bool aDescending)
        {
            Field = aField;
            Descending = aDescending;
        }

        public SortContext(IField aField, Syrofen.Framework.Adapting.SortOrder aSortOrder, int aAlternativeID, string[] aEnumNames, int[] aEnumValues)
            : this(aField, aSortOrder == Syrofen.Framework.Adapting.SortOrder.Descending)
        {
        }

        public IField Field { get; private set; }
        public bool Descending { get; private set; }
    }

    public class SortContextCollection : List<SortContext>
    {
        public bool UseSmartLabels { get; set; }

        public SortContextCollection()
        {
        }

        public SortContextCollection(int aCapacity) : base(aCapacity)
        {
        }

        /// <summary>
        /// The ids that pass every filter, ordered by the sort contexts in turn. Each field's
        /// values are read at once through GetValues, keyed by id.
        /// </summary>
        public static HmIDCollection Apply(IEnumerable<int> aIds, SortContextCollection aSortContexts, FilterContextCollection aFilterContexts)
        {
            List<int> ids = new List<int>(aIds);
            foreach (FilterContext filterContext in aFilterContexts ?? new FilterContextCollection())
            {
                IDictionary values = filterContext.Field.GetValues(new HmIDCollection(ids));
                ids.RemoveAll(id => !filterContext.Accepts(values[id]));
            }
            if (aSortContexts != null && aSortContexts.Count > 0)
            {
                List<IDictionary> values = aSortContexts.ConvertAll(sortContext => sortContext.Field.GetValues(new HmIDCollection(ids)));
                // Stable: equal keys keep their id order.
                List<int> order = new List<int>(ids);
                ids.Sort((a, b) =>
                {
                    for (int i = 0; i < aSortContexts.Count; i++)
                    {
                        int comparison = aSortContexts.UseSmartLabels ? SmartCompare(values[i][a], values[i][b]) : FilterContext.Compare(values[i][a], values[i][b]);
                        if (comparison != 0)
                        {
                            return aSortContexts[i].Descending ? -comparison : comparison;
                        }
                    }
                    return order.IndexOf(a).CompareTo(order.IndexOf(b));
                });
            }
            return new HmIDCollection(ids);
        }

        /// <summary>
        /// Labels compared with their runs of digits as numbers, so "P-2" comes before "P-10".
        /// </summary>
        private static int SmartCompare(object aLeft, object aRight)
        {
            string left = System.Text.RegularExpressions.Regex.Replace(Convert.ToString(aLeft), @"\d+", m => m.Value.PadLeft(10, '0'));
            string right = System.Text.RegularExpressions.Regex.Replace(Convert.ToString(aRight), @"\d+", m => m.Value.PadLeft(10, '0'));
            return string.Compare(left, right, StringComparison.CurrentCultureIgnoreCase);
        }
    }

    public interface IEnumeratedMember
    {
        string Label { get; }
        int EnumerationValue { get; }
    }

    public interface IEnumeratedField : IField
    {
        IEnumeratedMember[] GetEnumeratedMembers();
    }

    /// <summary>
    /// Sorts and filters the ids that the filter contexts name.
    /// </summary>
    public class FilterSortLibrary
    {
        public IHmIDDelayedCollection SelectElementIDsWithDataView(FilterContextCollection aFilterContexts, SortContextCollection aSortContexts)
        {
            return SortContextCollection.Apply(aFilterContexts.IdsToFilter ?? new HmIDCollection(), aSortContexts, aFilterContexts);
        }
    }
}
