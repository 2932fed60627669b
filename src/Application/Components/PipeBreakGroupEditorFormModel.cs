/*
 * Backs the pipe break group editor form. A list model of pipe break groups is created on first
 * use, bound to the representative scenario ID given at construction. Pipes can be added to the
 * selected group from a selection set or from a drawing selection, and each addition marks the
 * project dirty. The group's pipes are found by filtering conduits on their pipe break group ID
 * field; NewMultipleSelect starts a multi-select with them, and StartSelection selects them
 * through the feature manager. StartSelection enables the owner windows and EndSelection disables
 * them again, so callers use the two as a pair.
 */
using System;
using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.Support.Support;
using Syrofen.Mapping.Support;
using Syrofen.Mapping.Application;
using Syrofen.Support.Library;
using Syrofen.Support.User;
using Syrofen.Water.PipeBreak.EditorModel.Components;
using Syrofen.Water.PipeBreak.Support;

namespace Syrofen.Water.PipeBreak.Application.Components
{



    /// <summary>
    /// Environment for the Pipe Break Group Editor form. 
    /// </summary>
    public class PipeBreakGroupEditorFormModel : SyrofenFormModel
    {
        /// <summary>
        /// Groups are support elements, and pipes are conduit domain elements whose field holds a
        /// group ID.
        /// </summary>
        private const int PipeBreakGroupClassID = (int)ModelingElementType.PipeBreakGroup;
        private const int ConduitClassID = (int)ModelingElementType.IdahoPipe;

        private PipeBreakGroupListViewEditorModel m_listViewModel;
        private IProject                        m_assignedProject; 
        /// <summary>
        /// Compared with the application's owner window so that, when both are the same window, it
        /// is enabled or disabled only once.
        /// </summary>
        private object                          m_ownerWindow;
        private IFeatureManager                 m_featureManager;
        /// <summary>
        /// Set only in the constructor and handed to the list model when that model is created.
        /// </summary>
        private int                             m_intRepresentativeScenarioID;
		
        public override string HelpId
        {
            get { return "75003"; }
        }


		/// <summary>
		/// Standard constructor. 
		/// </summary>
        public PipeBreakGroupEditorFormModel(IApplicationModel aapplicationModel, IProject assignedProject,  
             IFeatureManager featureManager, object ownerWindow, int representativeScenarioID) : base(@"PipeBreakGroup", aapplicationModel)
		{
            m_ownerWindow = ownerWindow; 
            m_assignedProject = assignedProject; 
            m_featureManager = featureManager; 
            m_intRepresentativeScenarioID = representativeScenarioID;
        }

		/// <summary>
		/// Allows access to the underlying domain model. 
		/// </summary>
        public PipeBreakGroupListViewEditorModel ListViewEditorModel
        {
            get
            {
                if (m_listViewModel == null)
                {
                    // No availability check is made before the cast project's data set is used;
                    // the model is kept until Dispose.
                    IDomainProject domainProject = AssignedProject as Syrofen.Framework.Application.IDomainProject;

                    m_listViewModel = new PipeBreakGroupListViewEditorModel(PipeBreakGroupClassID, domainProject.DomainDataSet.SupportElementManager(PipeBreakGroupClassID),
                        CurrentNumericPresentationManager, DomainApplicationModel.SupportElementEventChannel, domainProject.UndoManager, domainProject, RepresentativeScenarioID);
                }
                return m_listViewModel; 
            }
        }

        public IFeatureManager FeatureManager
        {
            get
            {
                return m_featureManager; 
            }
        }

        IProject AssignedProject
        {
            get
            {
                return m_assignedProject; 
            }
        }

        object OwnerWindow
        {
            get
            {
                return m_ownerWindow; 
            }
        }

        int RepresentativeScenarioID
        {
            get
            {
                return m_intRepresentativeScenarioID; 
            }
        }

        /// <summary>
        /// Creates a new SelectionSet editor. 
        /// </summary>
        public SelectionSetEditorFormModel NewSelectionSetEditorFormModel()
        {
            return new SelectionSetEditorFormModel(ApplicationModel);
        }

        /// <summary>
        /// Adds the contents of a selection set to this group editor.
        /// </summary>
        public void AddFromSelectionSet(int selectionSetID, IMessageHandler messageHandler)
        {
            // The project is marked dirty after the list model adds the elements; the cast
            // requires the project to derive from ProjectBase.
            ListViewEditorModel.AddFromSelectionSet( selectionSetID, messageHandler );
            ((ProjectBase) AssignedProject).MakeDirty(); 
        }

        /// <summary>
        /// Adds the contents of a selection (from the drawing) to this group editor.
        /// </summary>
        public void AddFromDrawing(HmIDCollection ids, IMessageHandler messageHandler)
        {
            ListViewEditorModel.AddFromSelection( ids, messageHandler); 
            ((ProjectBase) AssignedProject).MakeDirty(); 
        }

        /// <summary>
        /// Determines if any selection sets currently exist. 
        /// </summary>
        public bool HasSelectionSets()
        {
            return (AssignedProject as IDomainProject).DomainDataSet.SelectionSetManager.Count > 0; 
        }

        /// <summary>
        /// Creates a new IMultipleSelectEx that can be used in conjunction with the MultiPickAssistWithQueriesFormModel to 
        /// allow the modeler to directly select elements. At the moment, only conduits are selectable. 
        /// </summary>
        public IMultipleSelectEx NewMultipleSelect()
        {
            IDomainProject domainProject = AssignedProject as IDomainProject;
            
            // The multi-select starts with the pipes already assigned to the selected group.
            int pipeBreakGroupID = ListViewEditorModel.ElementId;

            IDomainElementManager manager = domainProject.DomainDataSet.DomainElementManager(ConduitClassID); 

            IField field = manager.DomainElementField("PipeBreak_PipeBreakGroupID", "PipeBreak");

            FilterContextCollection context = new FilterContextCollection();
            // For example, with group 12 selected, only conduits whose group ID field equals 12
            // are returned.
            context.Add(field, ComparisonOperator.Equals, pipeBreakGroupID);

            HmIDCollection selectIDCollection = new HmIDCollection();

            HmIDCollection idCollection = null;

            try
            {
                idCollection = (HmIDCollection) manager.SelectElementIDs(new SortContextCollection(), context);

                for (int i = 0; i < idCollection.Count; i ++)
                {
                    // The IDs are copied into a separate collection because the queried one is
                    // disposed in the finally block below.
                    selectIDCollection.Add(idCollection[i]);
                }
            }
            finally
            {
                DisposeLibrary.SafeDispose(ref idCollection);
            }

            // The last argument is an empty collection tagged with the conduit class ID.
            return new StandardMultiSelectEx(domainProject.DomainDataSet, selectIDCollection, new HmIDCollection(ConduitClassID) );
        }

    
        public ApplicationEventChannel ApplicationEventChannel
        {
            get
            {
                return DomainApplicationModel.ApplicationEventChannel; 
            }
        }

        public void StartSelection()
        {
            // The application's window is enabled first, and the form's own window only when it is
            // a different window, so no window is enabled twice.
            FormLibrary.EnableOwnerWindow(ApplicationModel.UserInterface.OwnerWindow);

            if (ApplicationModel.UserInterface.OwnerWindow != OwnerWindow)
            {
                FormLibrary.EnableOwnerWindow( OwnerWindow );
            }

            // Listeners hear SelectionModelStarting before the group's pipes are selected.
            DomainApplicationModel.ApplicationEventChannel.NotifyApplicationChanged(this,  ApplicationChangeType.SelectionModelStarting );

            int pipeBreakGroupID = ListViewEditorModel.ElementId;

            // The group's pipes are looked up and selected in the assigned project.
            IDomainProject domainProject = AssignedProject as IDomainProject;

            IDomainElementManager manager = domainProject.DomainDataSet.DomainElementManager(ConduitClassID); 

            FilterContextCollection context = new FilterContextCollection();
            IField field = manager.DomainElementField("PipeBreak_PipeBreakGroupID", "PipeBreak");
            context.Add(field, ComparisonOperator.Equals, pipeBreakGroupID);

            HmIDCollection idCollection = null;

            try
            {
                idCollection = (HmIDCollection )manager.SelectElementIDs(new SortContextCollection(), context);

                SelectionSetItemCollection selectionSetItemCollection = new SelectionSetItemCollection();

                selectionSetItemCollection.Add( new SelectionSetItem(ConduitClassID, idCollection) );

                FeatureManager.SelectElements( domainProject, selectionSetItemCollection, true ); 
            }
            finally
            {
                // The queried IDs are disposed only after the feature manager has used them, even
                // if selection throws.
                DisposeLibrary.SafeDispose(ref idCollection);
            }
        }

        /// <summary>
        /// Reverses StartSelection in the opposite order: notify first, then disable the form's
        /// window if it differs, then the application's window.
        /// </summary>
        public void EndSelection()
        {
            DomainApplicationModel.ApplicationEventChannel.NotifyApplicationChanged(this,  ApplicationChangeType.SelectionModelFinished);

            if (ApplicationModel.UserInterface.OwnerWindow != OwnerWindow)
            {
                FormLibrary.DisableOwnerWindow(OwnerWindow);
            }

            FormLibrary.DisableOwnerWindow(ApplicationModel.UserInterface.OwnerWindow);
        }

        public MultiPickAssistWithQueriesFormModel NewMultiPickAssistWithQueriesFormModel(IMultipleSelectEx multipleSelect)
        {
            // Builds the pick assistant over the given multi-select, tagged with the conduit class
            // ID like NewMultipleSelect.
            return new MultiPickAssistWithQueriesFormModel(FeatureManager, multipleSelect,
                                         new HmIDCollection(ConduitClassID));
        }

        /// <summary>
        /// Allow disposal of controlled resources. 
        /// </summary>
        public override void Dispose()
        {
            // Only the list model is disposed here; clearing the field means a later read would
            // build a new one.
            if (m_listViewModel != null)
            {
                m_listViewModel.Dispose(); 
            }

            m_listViewModel = null;


            base.Dispose();
        }
    }
}
