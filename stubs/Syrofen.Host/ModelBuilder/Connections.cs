// Stand-in host: the model builder's connection manager, the serializer that keeps it in an XML
// settings file, and the form model that opens it.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.ModelBuilder.Support;
using Syrofen.Support.Context;
using Syrofen.Support.Storage;

namespace Syrofen.ModelBuilder.Support
{
    /// <summary>
    /// Whether a sync shows its changes before making them; the stand-in makes them at once.
    /// </summary>
    public class SnapshotDiffPreviewOptionsElement
    {
        public bool IsPreviewEnabled { get; set; }
    }

    /// <summary>
    /// A settings file: an XML document whose root holds one element per storage element.
    /// </summary>
    public class ExternalDatabaseStorageFile
    {
        public ExternalDatabaseStorageFile(string aRootName, string aFileName)
        {
            RootName = aRootName;
            FileName = aFileName;
        }

        public string RootName { get; private set; }
        public string FileName { get; private set; }
    }

    /// <summary>
    /// Writes the registered storage elements to their file, and reads them back: an element
    /// the file lacks keeps what it has.
    /// </summary>
    public class ExternalDatabaseStorageManager
    {
        private const string ElementTag = "StorageElement";
        private readonly ExternalDatabaseStorageFile m_file;
        private readonly List<StorageElementBase> m_elements = new List<StorageElementBase>();

        public ExternalDatabaseStorageManager(ExternalDatabaseStorageFile aFile)
        {
            m_file = aFile;
        }

        public void Register(StorageElementBase aElement)
        {
            m_elements.Add(aElement);
        }

        public void Write(StorageWriteContext aContext)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(m_file.FileName));
            Directory.CreateDirectory(folder);
            using (XmlWriter writer = XmlWriter.Create(m_file.FileName, new XmlWriterSettings { Indent = true }))
            {
                StorageXmlWriteStream stream = new StorageXmlWriteStream(writer);
                stream.WriteStartElement(m_file.RootName);
                foreach (StorageElementBase element in m_elements)
                {
                    stream.WriteStartElement(ElementTag);
                    stream.WriteAttribute("Name", element.Name);
                    stream.WriteAttribute("Id", element.Id);
                    stream.WriteAttribute("Version", element.Version);
                    element.Write(stream);
                    stream.WriteEndElement();
                }
                stream.WriteEndElement();
            }
        }

        public void Read()
        {
            XmlDocument document = new XmlDocument();
            document.Load(m_file.FileName);
            foreach (StorageElementBase element in m_elements)
            {
                foreach (XmlElement stored in document.DocumentElement.SelectNodes(ElementTag))
                {
                    if (stored.GetAttribute("Name") == element.Name)
                    {
                        element.Read(new StorageXmlReadStream(stored), int.Parse(stored.GetAttribute("Version")));
                    }
                }
            }
        }
    }
}

namespace Syrofen.ModelBuilder
{
    /// <summary>
    /// The connections of the model builder, kept in a settings file.
    /// </summary>
    public class HmExternalDBConnectionManager : StorageElementBase
    {
        private readonly ArrayList m_connections = new ArrayList();
        private readonly IDomainProject m_project;
        private readonly IDomainDataSet m_domainDataSet;
        private readonly string m_modelFullPath;
        private readonly bool m_isStandAloneObserving;
        private readonly ISyrofenArcGisHelper m_arcGisHelper;

        public HmExternalDBConnectionManager(IDomainProject project, bool isStandAloneObserving, ISyrofenArcGisHelper arcGisHelper)
        {
            m_project = project;
            m_domainDataSet = project.DomainDataSet;
            m_modelFullPath = project.FullPath;
            m_isStandAloneObserving = isStandAloneObserving;
            m_arcGisHelper = arcGisHelper;
            LocalUserSettingsDirectory = project.ProjectManager.ApplicationModel.Description.LocalUserSettingsDirectory;
        }

        public HmExternalDBConnectionManager(IDomainDataSet dataSet, string localUserSettingsDirectory, string modelFullPath,
            bool isStandAloneObserving, ISyrofenArcGisHelper arcGisHelper, SnapshotDiffPreviewOptionsElement snapshotOptions)
        {
            m_domainDataSet = dataSet;
            m_modelFullPath = modelFullPath;
            m_isStandAloneObserving = isStandAloneObserving;
            m_arcGisHelper = arcGisHelper;
            LocalUserSettingsDirectory = localUserSettingsDirectory;
            SnapshotOptions = snapshotOptions;
        }

        public string LocalUserSettingsDirectory { get; private set; }
        public SnapshotDiffPreviewOptionsElement SnapshotOptions { get; private set; }

        public ArrayList Connections
        {
            get { return m_connections; }
        }

        public bool ConnectionExists(int aIndex)
        {
            return aIndex >= 0 && aIndex < m_connections.Count;
        }

        public void SaveToFile(string aFileName)
        {
            NewHmExternalDatabaseSerializer(this, m_project, m_isStandAloneObserving, m_arcGisHelper).SerializeManager(aFileName);
        }

        #region Factories

        protected virtual HmExternalDatabaseLink NewHmExternalDatabaseLink(IDomainProject m_project, bool m_isStandAloneObserving, ISyrofenArcGisHelper m_ArcGisHelper)
        {
            return new HmExternalDatabaseLink(m_project.DomainDataSet, m_project.FullPath, m_isStandAloneObserving, m_ArcGisHelper);
        }

        protected virtual HmExternalDatabaseLink NewHmExternalDatabaseLink(IDomainDataSet dataSet, string modelFullPath, bool m_isStandAloneObserving, ISyrofenArcGisHelper m_ArcGisHelper)
        {
            return new HmExternalDatabaseLink(dataSet, modelFullPath, m_isStandAloneObserving, m_ArcGisHelper);
        }

        protected virtual HmExternalDatabaseSerializer NewHmExternalDatabaseSerializer(HmExternalDBConnectionManager dbConnectionManager, IDomainProject m_project,
            bool isStandAloneObserving, ISyrofenArcGisHelper arcGisHelper)
        {
            return new HmExternalDatabaseSerializer(dbConnectionManager, m_project, isStandAloneObserving, arcGisHelper, new SnapshotDiffPreviewOptionsElement());
        }

        #endregion

        #region StorageElementBase

        public override void Write(IStorageWriteStream astream)
        {
            foreach (IExternalDatabaseLink link in m_connections)
            {
                link.Write((IStorageXmlWriteStream)astream);
            }
        }

        /// <summary>
        /// Makes a link of this manager's kind for each link stored.
        /// </summary>
        public override void Read(IStorageReadStream astream, int aiVersion)
        {
            m_connections.Clear();
            foreach (XmlElement element in ((IStorageXmlReadStream)astream).CurrentElement.SelectNodes("ExternalDatabaseLink"))
            {
                HmExternalDatabaseLink link = m_project != null
                    ? NewHmExternalDatabaseLink(m_project, m_isStandAloneObserving, m_arcGisHelper)
                    : NewHmExternalDatabaseLink(m_domainDataSet, m_modelFullPath, m_isStandAloneObserving, m_arcGisHelper);
                link.Read(element);
                m_connections.Add(link);
            }
        }

        public override int Version
        {
            get { return 1; }
        }

        public override string Name
        {
            get { return "ExternalDBConnectionManager"; }
            set { }
        }

        public override int Id
        {
            get { return 1; }
        }

        #endregion
    }

    /// <summary>
    /// Writes a connection manager to a settings file and reads one from it.
    /// </summary>
    public class HmExternalDatabaseSerializer
    {
        public HmExternalDatabaseSerializer(HmExternalDBConnectionManager anexdbmgr, IDomainProject project, bool isStandAloneObserving,
            ISyrofenArcGisHelper arcGisHelper, SnapshotDiffPreviewOptionsElement snapshotOptions)
        {
            ExternalDBConnectionManager = anexdbmgr;
            Project = project;
            IsStandAloneObserving = isStandAloneObserving;
            ArcGISHelper = arcGisHelper;
            SnapshotOptions = snapshotOptions;
        }

        public HmExternalDBConnectionManager ExternalDBConnectionManager { get; set; }
        protected IDomainProject Project { get; private set; }
        protected bool IsStandAloneObserving { get; private set; }
        protected ISyrofenArcGisHelper ArcGISHelper { get; private set; }
        protected SnapshotDiffPreviewOptionsElement SnapshotOptions { get; private set; }

        protected StorageWriteContext DefaultStorageWriteContext
        {
            get { return new StorageWriteContext(true); }
        }

        public virtual void SerializeManager(string afilename)
        {
            ExternalDatabaseStorageManager manager = new ExternalDatabaseStorageManager(new ExternalDatabaseStorageFile("ProjectSettings", afilename));
            manager.Register(ExternalDBConnectionManager);
            manager.Write(DefaultStorageWriteContext);
        }

        public virtual void DeserializeManager(string afilename)
        {
            ExternalDBConnectionManager = NewExternalDBConnectionManager(Project, IsStandAloneObserving, ArcGISHelper);
            if (File.Exists(afilename))
            {
                ExternalDatabaseStorageManager manager = new ExternalDatabaseStorageManager(new ExternalDatabaseStorageFile("ProjectSettings", afilename));
                manager.Register(ExternalDBConnectionManager);
                manager.Read();
            }
        }

        protected virtual HmExternalDBConnectionManager NewExternalDBConnectionManager(IDomainProject m_project, bool m_isStandAloneObserving, ISyrofenArcGisHelper m_ArcGisHelper)
        {
            return new HmExternalDBConnectionManager(m_project, m_isStandAloneObserving, m_ArcGisHelper);
        }
    }

    /// <summary>
    /// The model of the model builder's form: its connections, opened from the connections file,
    /// and the one being used.
    /// </summary>
    public class ModelBuilderFormModel
    {
        private readonly HmExternalDBConnectionManager m_externalDBConnectionManager;

        public ModelBuilderFormModel(bool isStandaloneClient, ISyrofenArcGisHelper arcGisHelper, IDomainProject project)
            : this(isStandaloneClient, arcGisHelper, project, null)
        {
        }

        /// <summary>
        /// Without a file name, the connections are kept in ModelBuilderConnections.xml in the
        /// application's local settings folder.
        /// </summary>
        public ModelBuilderFormModel(bool isStandaloneClient, ISyrofenArcGisHelper arcGisHelper, IDomainProject project, string connectionsFilename)
        {
            IsStandAloneClient = isStandaloneClient;
            ArcGISHelper = arcGisHelper;
            Project = project;
            CustomConnectionFilename = connectionsFilename ?? Path.Combine(project.ProjectManager.ApplicationModel.Description.LocalUserSettingsDirectory, "ModelBuilderConnections.xml");
            CurrentConnectionLinkIndex = -1;
            m_externalDBConnectionManager = File.Exists(CustomConnectionFilename) ? OpenExternalDBConnectionManager() : CreateEmptyExternalDBConnectionManager();
        }

        public bool IsStandAloneClient { get; private set; }
        public ISyrofenArcGisHelper ArcGISHelper { get; private set; }
        public IDomainProject Project { get; private set; }
        public string CustomConnectionFilename { get; private set; }

        public HmExternalDBConnectionManager ExternalDBConnectionManager
        {
            get { return m_externalDBConnectionManager; }
        }

        /// <summary>
        /// The index of the connection being used, -1 for none.
        /// </summary>
        public int CurrentConnectionLinkIndex { get; private set; }

        /// <summary>
        /// Adds the connection unless the manager has it, and makes it the one being used.
        /// </summary>
        public void AddNewConnection(IExternalDatabaseLink aLink)
        {
            if (!m_externalDBConnectionManager.Connections.Contains(aLink))
            {
                m_externalDBConnectionManager.Connections.Add(aLink);
            }
            CurrentConnectionLinkIndex = m_externalDBConnectionManager.Connections.IndexOf(aLink);
        }

        protected virtual HmExternalDBConnectionManager CreateEmptyExternalDBConnectionManager()
        {
            return new HmExternalDBConnectionManager(Project, IsStandAloneClient, ArcGISHelper);
        }

        protected virtual HmExternalDBConnectionManager OpenExternalDBConnectionManager()
        {
            HmExternalDatabaseSerializer serializer = new HmExternalDatabaseSerializer(null, Project, IsStandAloneClient, ArcGISHelper, new SnapshotDiffPreviewOptionsElement());
            serializer.DeserializeManager(CustomConnectionFilename);
            return serializer.ExternalDBConnectionManager;
        }
    }
}
