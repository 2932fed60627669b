// Stand-in host: the application model, project manager and project over one data set.
using System;
using Syrofen.Domain;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;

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

    public interface IDomainProject
    {
        IDomainDataSet DomainDataSet { get; }
        UndoManager UndoManager { get; }
        bool IsOpen { get; }
        string Label { get; }
        ProjectOptions Options { get; }
        NumericPresentationManager NumericPresentationManager { get; }
        IProjectManager ProjectManager { get; }
        void MakeDirty();
    }

    public interface IProjectManager
    {
        IApplicationModel ApplicationModel { get; }
        IDomainProject CurrentProject { get; }
    }

    public interface IApplicationModel
    {
        IProjectManager ProjectManager { get; }
        DomainElementEventChannel DomainElementEventChannel { get; }
        DomainElementEventChannel SupportElementEventChannel { get; }
        ScenarioEventChannel ScenarioEventChannel { get; }
    }

    /// <summary>
    /// The application: its event channels and the project manager.
    /// </summary>
    public class HostApplicationModel : IApplicationModel, IProjectManager
    {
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
    public class DomainProject : IDomainProject
    {
        private readonly NumericPresentationManager m_numericPresentationManager = new NumericPresentationManager();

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
        public UndoManager UndoManager { get; private set; }
        public bool IsOpen { get; set; }
        public bool IsDirty { get; set; }
        public string Label { get; private set; }
        public ProjectOptions Options { get; private set; }
        public NumericPresentationManager NumericPresentationManager { get { return m_numericPresentationManager; } }
        public IProjectManager ProjectManager { get; private set; }

        public void MakeDirty()
        {
            IsDirty = true;
        }
    }
}
