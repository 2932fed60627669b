/*
 * Opens the pipe-break sample model much as the host does, so tests can read and edit it without
 * the host's windows. The constructor registers the module's strings, opens the sample file found
 * beside the test assembly using the schema embedded in the module, routes message boxes into a
 * list, then builds the application model and project over the data set. Message boxes and
 * ShowWarning calls both land in Messages in arrival order. Tests read stored values through
 * PipeValue and undo history through UndoManager.
 */
using System.IO;
using System.Resources;
using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Framework.Support;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Domain;

namespace Syrofen.Water.PipeBreak.Tests
{
    /// <summary>
    /// The sample model opened as the host opens it: the module's strings and schema registered.
    /// </summary>
    public class TestModel : Syrofen.Support.User.IMessageHandler
    {
        private readonly System.Collections.Generic.List<string> m_messages = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Fixed IDs of records in the sample file; tests pass them as alternative or element IDs.
        /// </summary>
        public const int BaseScenario = 1, FutureScenario = 2, BasePipeBreak = 10, FuturePipeBreak = 11;
        public const int CastIron = 201, DuctileIron = 202, Analysis = 301, OldMains = 401;

        public TestModel()
        {
            System.Reflection.Assembly module = typeof(PipeBreakGroupCollectionField).Assembly;
            TextManager.Current.AddResourceManager(new ResourceManager("Syrofen.Water.PipeBreak.PipeBreakStrings", module));
            // The stream is disposed as soon as Open returns, so the data set must finish reading
            // the schema within that call.
            using (Stream schema = module.GetManifestResourceStream("Syrofen.Water.PipeBreak.PipeBreakSchema.xml"))
            {
                // The sample file is resolved from the test assembly's directory, so it has to be
                // copied to the build output.
                DataSet = DomainDataSet.Open(Path.Combine(Path.GetDirectoryName(typeof(TestModel).Assembly.Location), "PipeBreakSample.xml"), schema);
            }
            // The handler is static, so the latest TestModel or WindowTests instance replaces any
            // earlier one; the caption is dropped.
            Syrofen.Framework.Windows.Forms.Library.MessageBoxLibrary.Handler = (aMessage, aCaption) => m_messages.Add(aMessage);
            ApplicationModel = new HostApplicationModel();
            Project = new DomainProject(ApplicationModel, DataSet, "PipeBreakSample");
        }

        public DomainDataSet DataSet { get; private set; }

        /// <summary>
        /// The message boxes and warnings shown, in order.
        /// </summary>
        public System.Collections.Generic.List<string> Messages
        {
            get { return m_messages; }
        }

        public void ShowWarning(string aMessage)
        {
            m_messages.Add(aMessage);
        }
        public HostApplicationModel ApplicationModel { get; private set; }
        public DomainProject Project { get; private set; }

        public UndoManager UndoManager
        {
            get { return Project.UndoManager; }
        }

        public object PipeValue(string aFieldName, int aPipeID, int aAlternativeID)
        {
            // GetValue takes the alternative ID first and the pipe ID second, the reverse of this
            // method's parameter order.
            return DataSet.FieldTypeNamed(aFieldName).GetValue(aAlternativeID, aPipeID);
        }
    }
}
