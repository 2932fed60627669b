// Stand-in host: the map is not rebuilt. The feature manager keeps the selection, shows what it
// centres on in the host's status bar and hands multiple selections to the pick form.
using System;
using System.Collections.Generic;
using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Support.Support;

namespace Syrofen.Mapping.Support
{
    /// <summary>
    /// The elements of one type in a selection.
    /// </summary>
    public class SelectionSetItem
    {
        public SelectionSetItem(int aElementTypeID, HmIDCollection aIds)
        {
            ElementTypeID = aElementTypeID;
            Ids = new HmIDCollection(aIds ?? new HmIDCollection());
        }

        public int ElementTypeID { get; private set; }
        public HmIDCollection Ids { get; private set; }
    }

    public class SelectionSetItemCollection : List<SelectionSetItem>
    {
    }

    public class MultiSelectExSelectionEndedEventArgs : EventArgs
    {
        public MultiSelectExSelectionEndedEventArgs(bool aCancelled, SelectionSetItemCollection aIds)
        {
            Cancelled = aCancelled;
            Ids = aIds;
        }

        public bool Cancelled { get; private set; }
        public SelectionSetItemCollection Ids { get; private set; }
    }

    public delegate void MultiSelectExSelectionEndedEventHandler(object sender, MultiSelectExSelectionEndedEventArgs e);

    /// <summary>
    /// A pick of several elements: the ids picked so far and the end of the pick.
    /// </summary>
    public interface IMultipleSelectEx
    {
        event MultiSelectExSelectionEndedEventHandler SelectionEnded;
        IDomainDataSet DomainDataSet { get; }
        HmIDCollection SelectedIds { get; }
        HmIDCollection ElementTypeIDs { get; }
        void EndSelection(bool aCancelled);
    }

    /// <summary>
    /// A pick that starts with some ids selected and ends with OK (the ids) or Cancel.
    /// </summary>
    public class StandardMultiSelectEx : IMultipleSelectEx
    {
        public event MultiSelectExSelectionEndedEventHandler SelectionEnded;

        public StandardMultiSelectEx(IDomainDataSet aDomainDataSet, HmIDCollection aSelectedIds, HmIDCollection aElementTypeIDs)
        {
            DomainDataSet = aDomainDataSet;
            SelectedIds = aSelectedIds;
            ElementTypeIDs = aElementTypeIDs;
        }

        public IDomainDataSet DomainDataSet { get; private set; }
        public HmIDCollection SelectedIds { get; private set; }
        public HmIDCollection ElementTypeIDs { get; private set; }

        /// <summary>
        /// Raises SelectionEnded with the picked ids grouped by element type.
        /// </summary>
        public void EndSelection(bool aCancelled)
        {
            SelectionSetItemCollection items = new SelectionSetItemCollection();
            if (!aCancelled && SelectedIds.Count > 0)
            {
                Dictionary<int, HmIDCollection> byType = new Dictionary<int, HmIDCollection>();
                foreach (int id in SelectedIds)
                {
                    int typeID = DomainDataSet.DomainElementTypeID(id);
                    if (!byType.ContainsKey(typeID))
                    {
                        byType[typeID] = new HmIDCollection();
                        items.Add(new SelectionSetItem(typeID, null));
                    }
                    items.Find(i => i.ElementTypeID == typeID).Ids.Add(id);
                }
            }
            if (SelectionEnded != null)
            {
                SelectionEnded(this, new MultiSelectExSelectionEndedEventArgs(aCancelled, items));
            }
        }
    }

    public interface IFeatureManager
    {
        void CenterOn(IProject aProject, int aElementTypeID, int aElementID, double aZoom);
        double GetCurrentZoom();
        void SelectElements(IDomainProject aProject, SelectionSetItemCollection aItems, bool aClearFirst);
        void DoMultipleSelect(IMultipleSelectEx aMultipleSelect, bool aClearFirst, string aPrompt);
        void NotifyUndoManagerReset();
        void NotifyUndoManagerReset(IDomainProject aProject);
    }

    /// <summary>
    /// The host's feature manager: no map, a selection and a status line.
    /// </summary>
    public class FeatureManager : IFeatureManager
    {
        private readonly SelectionSetItemCollection m_selection = new SelectionSetItemCollection();

        public event EventHandler StatusChanged;

        public SelectionSetItemCollection Selection
        {
            get { return m_selection; }
        }

        public string StatusText { get; private set; }

        public IMultipleSelectEx CurrentMultipleSelect { get; private set; }

        /// <summary>
        /// Shows the element's id and label in the status bar.
        /// </summary>
        public void CenterOn(IProject aProject, int aElementTypeID, int aElementID, double aZoom)
        {
            IDomainDataSetSearch search = (IDomainDataSetSearch)((IDomainProject)aProject).DomainDataSet;
            SetStatus(TextManager.Current["CenteredOn", aElementID, aElementID > 0 ? search.GetLabelForDomainElementID(aElementID) : string.Empty]);
        }

        public double GetCurrentZoom()
        {
            return 1d;
        }

        public void SelectElements(IDomainProject aProject, SelectionSetItemCollection aItems, bool aClearFirst)
        {
            if (aClearFirst)
            {
                m_selection.Clear();
            }
            m_selection.AddRange(aItems);
        }

        /// <summary>
        /// The pick runs in the pick form, which ends it with OK or Cancel.
        /// </summary>
        public void DoMultipleSelect(IMultipleSelectEx aMultipleSelect, bool aClearFirst, string aPrompt)
        {
            CurrentMultipleSelect = aMultipleSelect;
            SetStatus(aPrompt);
        }

        public void NotifyUndoManagerReset()
        {
        }

        /// <summary>
        /// The map keeps no undo state of its own, for any project.
        /// </summary>
        public void NotifyUndoManagerReset(IDomainProject aProject)
        {
            NotifyUndoManagerReset();
        }

        private void SetStatus(string aText)
        {
            StatusText = aText;
            if (StatusChanged != null)
            {
                StatusChanged(this, EventArgs.Empty);
            }
        }
    }

    public class SyrofenArcGisHelper : Syrofen.Framework.Support.ISyrofenArcGisHelper
    {
    }
}

namespace Syrofen.Framework.Support
{
    /// <summary>
    /// The ArcGIS link; ArcGIS is not rebuilt. The host makes one only when run with --arcgis,
    /// so that the geodatabase and geonetwork sources are offered.
    /// </summary>
    public interface ISyrofenArcGisHelper
    {
    }
}

namespace Syrofen.Mapping.Application
{
    using Syrofen.Mapping.Support;

    /// <summary>
    /// The model of the pick form: the pick and the element types it offers.
    /// </summary>
    public class MultiPickAssistWithQueriesFormModel
    {
        public MultiPickAssistWithQueriesFormModel(IFeatureManager aFeatureManager, IMultipleSelectEx aMultipleSelect, HmIDCollection aElementTypeIDs)
        {
            FeatureManager = aFeatureManager;
            MultipleSelect = aMultipleSelect;
        }

        public IFeatureManager FeatureManager { get; private set; }
        public IMultipleSelectEx MultipleSelect { get; private set; }

        /// <summary>
        /// The pipes that can be picked, every pipe of the data set.
        /// </summary>
        public HmIDCollection SelectableIds
        {
            get { return ((IDomainElementManager)MultipleSelect.DomainDataSet.DomainElementManager((int)ModelingElementType.IdahoPipe)).ElementIDs(); }
        }
    }
}
