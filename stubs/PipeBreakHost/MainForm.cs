// Stand-in host program: the main window. File (Open, Save, Exit), Edit (Undo), Components and
// Alternatives open the module's forms; a status bar and the list of user notifications.
using System;
using System.Windows.Forms;
using Syrofen.Calculations.Support;
using Syrofen.Domain;
using Syrofen.Framework.Application;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Application.Alternatives;
using Syrofen.Water.PipeBreak.Application.Components;
using Syrofen.Water.PipeBreak.Forms.Alternatives;
using Syrofen.Water.PipeBreak.Forms.Components;

namespace PipeBreakHost
{
    public class MainForm : Form
    {
        private readonly bool m_arcGis;
        private readonly MenuStrip m_menu = new MenuStrip();
        private readonly ToolStripMenuItem m_alternativesMenu = new ToolStripMenuItem("&Alternatives");
        private readonly ToolStripMenuItem m_pipeBreakAlternativesMenu = new ToolStripMenuItem("&Pipe Break...");
        private readonly StatusStrip m_statusStrip = new StatusStrip();
        private readonly ToolStripStatusLabel m_status = new ToolStripStatusLabel { Name = "statusLabel" };
        private readonly ListView m_notifications = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, Name = "listViewNotifications" };
        private HostSession m_session;

        public MainForm(string aFileName, bool aArcGis)
        {
            m_arcGis = aArcGis;
            Text = "Pipe Break Host";
            Width = 900;
            Height = 500;
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Open...", null, (s, e) => OpenFile());
            file.DropDownItems.Add("&Save", null, (s, e) => Session(() => { m_session.Save(); SetStatus("Saved " + m_session.FileName); }));
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());
            ToolStripMenuItem edit = new ToolStripMenuItem("&Edit");
            edit.DropDownItems.Add("&Undo", null, (s, e) => Session(Undo));
            ToolStripMenuItem components = new ToolStripMenuItem("&Components");
            components.DropDownItems.Add("Pipe Break &Analysis...", null, (s, e) => Session(() => OpenAnalysisEditor()));
            components.DropDownItems.Add("Pipe Break &Groups...", null, (s, e) => Session(() =>
                m_session.ExecuteCommand(CommandType.PipeBreakGroupForm, new object[] { this, null, m_session.DataSet.ActiveScenarioID })));
            m_alternativesMenu.DropDownItems.Add(m_pipeBreakAlternativesMenu);
            m_menu.Items.AddRange(new ToolStripItem[] { file, edit, components, m_alternativesMenu });
            m_notifications.Columns.Add("Level", 80);
            m_notifications.Columns.Add("Element", 80);
            m_notifications.Columns.Add("Message", 600);
            m_statusStrip.Items.Add(m_status);
            Controls.Add(m_notifications);
            Controls.Add(m_statusStrip);
            Controls.Add(m_menu);
            MainMenuStrip = m_menu;
            if (aFileName != null)
            {
                Load += (s, e) => Open(aFileName);
            }
        }

        public HostSession HostSession
        {
            get { return m_session; }
        }

        public void Open(string aFileName)
        {
            m_session = new HostSession(aFileName, m_arcGis);
            m_session.ApplicationModel.UserInterface.OwnerWindow = this;
            m_session.Project.UserNotificationManager.Refreshed += (s, e) => ShowNotifications();
            m_session.FeatureManager.StatusChanged += (s, e) => SetStatus(m_session.FeatureManager.StatusText);
            Text = "Pipe Break Host - " + aFileName;
            m_pipeBreakAlternativesMenu.DropDownItems.Clear();
            IField label = m_session.DataSet.FieldManager.ModelingElementField("Label", ModelingElementType.Alternative, 0);
            foreach (int id in m_session.DataSet.ElementIDs(ModelingElementType.Alternative))
            {
                int alternativeID = id;
                if (m_session.DataSet.AlternativeTypeName(id) == "PipeBreak")
                {
                    m_pipeBreakAlternativesMenu.DropDownItems.Add((string)label.GetValue(id), null, (s, e) => OpenAlternativeEditor(alternativeID));
                }
            }
            SetStatus("Opened " + aFileName);
        }

        private void OpenFile()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Model files (*.xml)|*.xml" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Open(dialog.FileName);
                }
            }
        }

        private void Session(Action aAction)
        {
            if (m_session == null)
            {
                SetStatus("Open a model first.");
                return;
            }
            aAction();
        }

        /// <summary>
        /// Undoes the last action and tells the open editors to show the data again.
        /// </summary>
        private void Undo()
        {
            string label = m_session.Project.UndoManager.UndoLabel;
            m_session.Project.UndoManager.Undo();
            foreach (int type in new[] { (int)ModelingElementType.IdahoPipe, (int)ModelingElementType.PipeBreakGroup, (int)ModelingElementType.PipeBreakAnalysis })
            {
                m_session.ApplicationModel.DomainElementEventChannel.NotifyElementsChanged(this, type, Syrofen.Framework.Support.ElementChangeType.Refreshed, new HmIDCollection());
                m_session.ApplicationModel.SupportElementEventChannel.NotifyElementsChanged(this, type, Syrofen.Framework.Support.ElementChangeType.Refreshed, new HmIDCollection());
            }
            SetStatus("Undone: " + label);
        }

        public PipeBreakAnalysisEditorForm OpenAnalysisEditor()
        {
            PipeBreakAnalysisEditorFormModel formModel = new PipeBreakAnalysisEditorFormModel(m_session.ApplicationModel, m_session.Project, m_session, m_session.ArcGisHelper, m_session.FeatureManager);
            PipeBreakAnalysisEditorForm form = new PipeBreakAnalysisEditorForm(formModel);
            form.FormClosed += (s, e) => formModel.Dispose();
            form.Show(this);
            return form;
        }

        public PipeBreakAlternativeEditorForm OpenAlternativeEditor(int aAlternativeID)
        {
            PipeBreakAlternativeEditorFormModel formModel = new PipeBreakAlternativeEditorFormModel(m_session.ApplicationModel, m_session.NewAlternativeRecordTableFormModel(aAlternativeID), aAlternativeID,
                id => m_session.FeatureManager.CenterOn(m_session.Project, (int)ModelingElementType.IdahoPipe, id, m_session.FeatureManager.GetCurrentZoom()), m_session.FeatureManager, m_session);
            PipeBreakAlternativeEditorForm form = new PipeBreakAlternativeEditorForm(formModel);
            form.FormClosed += (s, e) => formModel.Dispose();
            form.Show(this);
            return form;
        }

        private void ShowNotifications()
        {
            m_notifications.Items.Clear();
            foreach (UserNotification notification in m_session.Project.UserNotificationManager.UserNotifications)
            {
                m_notifications.Items.Add(new ListViewItem(new[] { notification.Level.ToString(), notification.ElementId.ToString(), notification.Message }));
            }
        }

        private void SetStatus(string aText)
        {
            m_status.Text = aText;
        }
    }
}
