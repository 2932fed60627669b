using System;
using Syrofen.Framework.Application;
using Syrofen.Water.PipeBreak.Domain;
using Syrofen.Water.PipeBreak.EditorModel.Components;


namespace Syrofen.Water.PipeBreak.Application.Components
{
    /// <summary>
    /// Environment for the PipeBreak selectionset editor form.
    /// 
    /// Allows one to create selection sets and then attach them to a pipe break event at the domain layer 
    /// for processing. 
    /// </summary>
    public class SelectionSetEditorFormModel : SyrofenFormModel
    {
        private SelectionSetEditorModel m_editorModel;

        public override string HelpId
        {
            get { return "75005"; }
        }

        /// <summary>
        /// Standard constructor
        /// </summary>
        public SelectionSetEditorFormModel(IApplicationModel aapplicationModel) : base(@"SelectionSetFormModel", aapplicationModel)
        {
        }
        
        /// <summary>
        /// Provides access to the selectionset editor model. 
        /// </summary>
        public SelectionSetEditorModel SelectionSetEditorModel
        {
            get
            {
                // The editor model is built once around a new empty selection set element from the
                // current project. If there is no current domain project, this throws.
                if (m_editorModel == null)
                {
                    SelectionSetElement selectionSetElement = new SelectionSetElement(); 

                    m_editorModel = new SelectionSetEditorModel((DomainApplicationModel.ProjectManager.CurrentProject as IDomainProject).DomainDataSet,
                        CurrentNumericPresentationManager, selectionSetElement); 
                }
                return m_editorModel; 
            }
        }

        /// <summary>
        /// Performs class clean up operations. 
        /// </summary>
        public override void Dispose()
        {
            // Disposed and nulled so a later access builds a fresh editor with a new empty
            // selection set.
            if (m_editorModel != null)
            {
                m_editorModel.Dispose(); 
            }
            m_editorModel = null; 

            base.Dispose();
        }
    }
}
