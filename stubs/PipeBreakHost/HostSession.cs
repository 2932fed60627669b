// Stand-in host program: one opened model with the module registered, and the host's side of
// the module's commands.
using System;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Syrofen.Domain;
using Syrofen.Framework.Adapting;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.Mapping.Support;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Application.Components;
using Syrofen.Water.PipeBreak.Calculations.CalculationEngine;
using Syrofen.Water.PipeBreak.Domain;
using Syrofen.Water.PipeBreak.EditorModel.Alternatives;
using Syrofen.Water.PipeBreak.Forms.Components;
using Syrofen.Water.PipeBreak.Support;

namespace PipeBreakHost
{
    /// <summary>
    /// The application model, project and data set of an opened model file, with the module's
    /// strings, schema and numerical engine registered.
    /// </summary>
    public class HostSession : IParentFormUIModel
    {
        public HostSession(string aFileName, bool aArcGis)
        {
            System.Reflection.Assembly module = typeof(PipeBreakGroupCollectionField).Assembly;
            TextManager.Current.AddResourceManager(new ResourceManager("Syrofen.Water.PipeBreak.PipeBreakStrings", module));
            using (Stream schema = module.GetManifestResourceStream("Syrofen.Water.PipeBreak.PipeBreakSchema.xml"))
            {
                DataSet = DomainDataSet.Open(aFileName, schema);
            }
            DataSet.RegisterNumericalEngine("PipeBreakNumericalEngine", new PipeBreakAnalysisNumericalEngine(DataSet));
            FileName = aFileName;
            ApplicationModel = new HostApplicationModel();
            ApplicationModel.Description.LocalUserSettingsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "PipeBreakHost");
            Project = new DomainProject(ApplicationModel, DataSet, Path.GetFileNameWithoutExtension(aFileName)) { FullPath = Path.GetFullPath(aFileName) };
            FeatureManager = new FeatureManager();
            ArcGisHelper = aArcGis ? new SyrofenArcGisHelper() : null;
        }

        public string FileName { get; private set; }
        public DomainDataSet DataSet { get; private set; }
        public HostApplicationModel ApplicationModel { get; private set; }
        public DomainProject Project { get; private set; }
        public FeatureManager FeatureManager { get; private set; }
        public ISyrofenArcGisHelper ArcGisHelper { get; private set; }

        public void Save()
        {
            DataSet.Save(FileName);
            Project.IsDirty = false;
        }

        /// <summary>
        /// Opens the pipe break group editor for both group commands: the arguments are the owner
        /// window, the helper to tell when it closes (or null) and the representative id. The
        /// main window and the owner wait, disabled, until the editor closes.
        /// </summary>
        public void ExecuteCommand(CommandType aCommandType, object[] aArguments)
        {
            Form owner = aArguments[0] as Form;
            object mainWindow = ApplicationModel.UserInterface.OwnerWindow;
            PipeBreakGroupEventHelper helper = aArguments[1] as PipeBreakGroupEventHelper;
            PipeBreakGroupEditorFormModel formModel = new PipeBreakGroupEditorFormModel(ApplicationModel, Project, FeatureManager, owner, Convert.ToInt32(aArguments[2]));
            PipeBreakGroupEditorForm form = new PipeBreakGroupEditorForm(formModel);
            form.FormClosed += (s, e) =>
            {
                formModel.Dispose();
                FormLibrary.EnableOwnerWindow(mainWindow);
                FormLibrary.EnableOwnerWindow(owner);
                if (helper != null)
                {
                    helper.NotifyPipeBreakGroupClosed();
                }
            };
            form.Show(owner);
            FormLibrary.DisableOwnerWindow(mainWindow);
            FormLibrary.DisableOwnerWindow(owner);
        }

        /// <summary>
        /// The alternative's record form model, whose system record editor model is the module's.
        /// </summary>
        public AlternativeRecordTableFormModelBase NewAlternativeRecordTableFormModel(int aAlternativeID)
        {
            return new AlternativeRecordTableFormModelBase(Project, aAlternativeID, "PipeBreak", alternative =>
                new PipeBreakSystemAlternativeRecordEditorModel("PipeBreakSystemAlternativeRecord", DataSet.AlternativeManager("PipeBreak"), Project.NumericPresentationManager,
                    ApplicationModel.DomainElementEventChannel, Project.UndoManager, alternative, ApplicationModel, 0));
        }
    }
}
