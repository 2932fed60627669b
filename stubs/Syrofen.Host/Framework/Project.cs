// Stand-in host: the application model, project manager and project over one data set.
using System;
using Syrofen.Domain;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;
using Syrofen.Support.Environment;

namespace Syrofen.Framework.Application
{
    public class ProjectOptions
    {
        public ProjectOptions()
        {
            ElementIdentifierFormat = ElementIdentifierFormat.Label;
        }

        public ElementIdentifierFormat ElementIdentifierFormat { get; set; }
    }

    public interface IProject
    {
        string Label { get; }
        bool IsOpen { get; }
        UndoManager UndoManager { get; }
    }

    public interface IDomainProject : IProject
    {
        IDomainDataSet DomainDataSet { get; }
        IScenarioManager ScenarioManager { get; }
        string FullPath { get; }
        ProjectOptions Options { get; }
        NumericPresentationManager NumericPresentationManager { get; }
        IProjectManager ProjectManager { get; }
        UserNotificationManager UserNotificationManager { get; }
        void MakeDirty();
    }

    public interface IProjectEventChannel
    {
    }

    public interface IProjectManager : IProjectEventChannel
    {
        IApplicationModel ApplicationModel { get; }
        IDomainProject CurrentProject { get; }
    }

    public class ApplicationDescription
    {
        public string Label { get; set; }
        public string LocalUserSettingsDirectory { get; set; }
    }

    public class UserInterface
    {
        public object OwnerWindow { get; set; }
    }

    public interface IApplicationModel
    {
        ApplicationDescription Description { get; }
        UserInterface UserInterface { get; }
        IProjectManager ProjectManager { get; }
        DomainElementEventChannel DomainElementEventChannel { get; }
        DomainElementEventChannel SupportElementEventChannel { get; }
        ScenarioEventChannel ScenarioEventChannel { get; }
        ApplicationEventChannel ApplicationEventChannel { get; }
    }

    public interface IDomainApplicationModel : IApplicationModel
    {
    }

    /// <summary>
    /// A project whose changes are not saved yet once it is made dirty.
    /// </summary>
    public abstract class ProjectBase
    {
        public bool IsDirty { get; set; }

        public void MakeDirty()
        {
            IsDirty = true;
        }
    }

    /// <summary>
    /// The application: its event channels and the project manager.
    /// </summary>
    public class HostApplicationModel : IDomainApplicationModel, IProjectManager
    {
        private readonly ApplicationEventChannel m_applicationEventChannel = new ApplicationEventChannel();
        private readonly ApplicationDescription m_description = new ApplicationDescription { Label = "Pipe Break Host" };
        private readonly UserInterface m_userInterface = new UserInterface();

        /// <summary>
        /// The application's description; its local settings folder is the host's
        /// (~/.config/PipeBreakHost) unless set.
        /// </summary>
        public ApplicationDescription Description
        {
            get
            {
                if (m_description.LocalUserSettingsDirectory == null)
                {
                    m_description.LocalUserSettingsDirectory = HostEnvironment.LocalUserSettingsDirectory;
                }
                return m_description;
            }
        }

        public UserInterface UserInterface { get { return m_userInterface; } }
        public ApplicationEventChannel ApplicationEventChannel { get { return m_applicationEventChannel; } }

        private readonly DomainElementEventChannel m_domainElementEventChannel = new DomainElementEventChannel();
        private readonly DomainElementEventChannel m_supportElementEventChannel = new DomainElementEventChannel();
        private readonly ScenarioEventChannel m_scenarioEventChannel = new ScenarioEventChannel();

        public IProjectManager ProjectManager { get { return this; } }
        public IApplicationModel ApplicationModel { get { return this; } }
        public IDomainProject CurrentProject { get; set; }
        public DomainElementEventChannel DomainElementEventChannel { get { return m_domainElementEventChannel; } }
        public DomainElementEventChannel SupportElementEventChannel { get { return m_supportElementEventChannel; } }
        public ScenarioEventChannel ScenarioEventChannel { get { return m_scenarioEventChannel; } }
    }

    /// <summary>
    /// A project open on a data set: its undo manager, options and dirty state.
    /// </summary>
    public class DomainProject : ProjectBase, IDomainProject
    {
        private readonly NumericPresentationManager m_numericPresentationManager = new NumericPresentationManager();
        private readonly UserNotificationManager m_userNotificationManager = new UserNotificationManager();

        public DomainProject(HostApplicationModel aApplicationModel, DomainDataSet aDomainDataSet, string aLabel)
        {
            ProjectManager = aApplicationModel;
            DomainDataSet = aDomainDataSet;
            Label = aLabel;
            UndoManager = new UndoManager();
            Options = new ProjectOptions();
            IsOpen = true;
            aApplicationModel.CurrentProject = this;
        }

        public IDomainDataSet DomainDataSet { get; private set; }

        public IScenarioManager ScenarioManager
        {
            get { return DomainDataSet.ScenarioManager; }
        }

        /// <summary>
        /// The model file of the project, when it has one.
        /// </summary>
        public string FullPath { get; set; }

        public UndoManager UndoManager { get; private set; }
        public bool IsOpen { get; set; }
        public string Label { get; private set; }
        public UserNotificationManager UserNotificationManager { get { return m_userNotificationManager; } }
        public ProjectOptions Options { get; private set; }
        public NumericPresentationManager NumericPresentationManager { get { return m_numericPresentationManager; } }
        public IProjectManager ProjectManager { get; private set; }
    }
}
