// Stand-in host: event channels; they raise their events at once, on the caller's thread.
using System;
using Syrofen.Support.Support;

namespace Syrofen.Framework.Support
{
    public enum ElementChangeType
    {
        Added,
        Deleted,
        Renamed,
        Modified,
        Refreshed
    }

    public class DomainElementsChangedEventArgs : EventArgs
    {
        public DomainElementsChangedEventArgs(int aElementTypeID, ElementChangeType aElementChangeType, HmIDCollection aElementIds)
        {
            ElementTypeID = aElementTypeID;
            ElementChangeType = aElementChangeType;
            ElementIds = aElementIds;
        }

        public int ElementTypeID { get; private set; }
        public ElementChangeType ElementChangeType { get; private set; }
        public HmIDCollection ElementIds { get; private set; }
    }

    public delegate void DomainElementsChangeHandler(object sender, DomainElementsChangedEventArgs e);

    /// <summary>
    /// Tells listeners that elements of a type were added, deleted, renamed or changed.
    /// </summary>
    public class DomainElementEventChannel
    {
        public event DomainElementsChangeHandler ElementsChanged;

        public void NotifyElementsChanged(object aSender, int aElementTypeID, ElementChangeType aElementChangeType, HmIDCollection aElementIds)
        {
            if (ElementsChanged != null)
            {
                ElementsChanged(aSender, new DomainElementsChangedEventArgs(aElementTypeID, aElementChangeType, aElementIds));
            }
        }
    }

    public enum ScenarioChangeType
    {
        ScenarioDataChanged,
        ActiveScenarioChanged,
        CurrentScenarioChanged = ActiveScenarioChanged,
        ProposedChangeCreated
    }

    public class ScenarioChangedEventArgs : EventArgs
    {
        public ScenarioChangedEventArgs(ScenarioChangeType aScenarioChangeType, int aScenarioID)
        {
            ScenarioChangeType = aScenarioChangeType;
            ScenarioID = aScenarioID;
        }

        public ScenarioChangeType ScenarioChangeType { get; private set; }
        public int ScenarioID { get; private set; }

        /// <summary>
        /// The element of the scenario that changed (an alternative), or 0.
        /// </summary>
        public int ChangedElementID { get; set; }
    }

    public interface IScenarioEventChannel
    {
        event EventHandler<ScenarioChangedEventArgs> ScenarioChanged;
        void NotifyScenarioChanged(object aSender, ScenarioChangeType aScenarioChangeType, int aScenarioID);
    }

    /// <summary>
    /// Tells listeners that the data of scenarios changed.
    /// </summary>
    public class ScenarioEventChannel : IScenarioEventChannel
    {
        public event EventHandler<ScenarioChangedEventArgs> ScenarioChanged;

        public void NotifyScenarioChanged(object aSender, ScenarioChangeType aScenarioChangeType, int aScenarioID)
        {
            if (ScenarioChanged != null)
            {
                ScenarioChanged(aSender, new ScenarioChangedEventArgs(aScenarioChangeType, aScenarioID));
            }
        }

        public void NotifyScenarioChanged(object aSender, ScenarioChangeType aScenarioChangeType, int aScenarioID, int aChangedElementID)
        {
            if (ScenarioChanged != null)
            {
                ScenarioChanged(aSender, new ScenarioChangedEventArgs(aScenarioChangeType, aScenarioID) { ChangedElementID = aChangedElementID });
            }
        }
    }

    /// <summary>
    /// Choice validators; the stand-in accepts every choice.
    /// </summary>
    public class ChoiceValidaterFactory
    {
        private static readonly ChoiceValidaterFactory s_current = new ChoiceValidaterFactory();

        public static ChoiceValidaterFactory Current
        {
            get { return s_current; }
        }

        public object None()
        {
            return null;
        }
    }
}
