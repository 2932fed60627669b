// Stand-in host: the least the import's form model opens: the progress window, the status window
// of a run, the yes/no-to-all question, the message question handler and the help handle.
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syrofen.Framework.Windows;
using Syrofen.Framework.Windows.Forms.Forms;
using Syrofen.Framework.Windows.Forms.Support;
using Syrofen.ModelBuilder;
using Syrofen.ModelBuilder.Support;
using Syrofen.Support.Support;
using Syrofen.Support.User;

namespace Syrofen.Framework.Windows.Forms.Support
{
    /// <summary>
    /// Asks questions in message boxes.
    /// </summary>
    public class WinFormMessageHandler : IMessageQuestionHandler
    {
        public DialogResult AskQuestion(string aQuestion, string aCaption, MessageBoxButtons aButtons)
        {
            return MessageBox.Show(aQuestion, aCaption, aButtons, MessageBoxIcon.Question);
        }
    }
}

namespace Syrofen.Framework.Windows.Forms.Forms
{
    /// <summary>
    /// A window with the current task and a bar of its steps.
    /// </summary>
    public class ProgressIndicatorForm : Form, IProgressIndicator
    {
        private readonly ProgressIndicator m_progress = new ProgressIndicator();
        private readonly Label m_label = new Label { Dock = DockStyle.Top, Height = 24 };
        private readonly ProgressBar m_bar = new ProgressBar { Dock = DockStyle.Top };

        public ProgressIndicatorForm()
        {
            Text = TextManager.Current["PleaseWait"];
            ClientSize = new Size(360, 56);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
            Controls.Add(m_bar);
            Controls.Add(m_label);
        }

        public bool IsAborted
        {
            get { return m_progress.IsAborted; }
            set { m_progress.IsAborted = value; }
        }

        public void Reset()
        {
            m_progress.Reset();
        }

        public void AddTask(string aLabel)
        {
            m_progress.AddTask(aLabel);
        }

        public void IncrementTask()
        {
            m_progress.IncrementTask();
            m_label.Text = m_progress.CurrentTask <= m_progress.Tasks.Count ? m_progress.Tasks[m_progress.CurrentTask - 1] : string.Empty;
        }

        public void BeginTask(int aSteps)
        {
            m_progress.BeginTask(aSteps);
            m_bar.Maximum = System.Math.Max(aSteps, 1);
            m_bar.Value = 0;
        }

        public void IncrementStep()
        {
            m_progress.IncrementStep();
            m_bar.Value = System.Math.Min(m_progress.Step, m_bar.Maximum);
        }

        public void EndTask()
        {
            m_progress.EndTask();
            m_bar.Value = m_bar.Maximum;
        }

        public void Done()
        {
            m_progress.Done();
        }
    }

    /// <summary>
    /// Lists the messages and statistics of a run.
    /// </summary>
    public class StatusManagerForm : Form
    {
        public StatusManagerForm(StatusManager aStatusManager)
        {
            StatusManager = aStatusManager;
            Text = aStatusManager.Label;
            ClientSize = new Size(560, 360);
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            TextBox lines = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };
            lines.Lines = aStatusManager.Lines().ToArray();
            Controls.Add(lines);
            Controls.Add(ok);
            AcceptButton = ok;
            ActiveControl = ok;
        }

        public StatusManager StatusManager { get; private set; }
    }

    /// <summary>
    /// Asks a question with Yes, Yes to All, No and No to All.
    /// </summary>
    public class YesNoToAllMessageForm : Form, IYesNoToAllPrompt
    {
        private readonly Label m_question = new Label { Dock = DockStyle.Fill };
        private YesNoToAllAnswer m_answer;

        /// <summary>
        /// With aAskFirst the first question is asked even when an answer for all was given
        /// before; the owner, when given, owns the question.
        /// </summary>
        public YesNoToAllMessageForm(bool aAskFirst, IWin32Window aOwner)
        {
            AskFirst = aAskFirst;
            OwnerWindow = aOwner;
            Text = TextManager.Current["MBName"];
            ClientSize = new Size(420, 120);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
            foreach (YesNoToAllAnswer answer in new[] { YesNoToAllAnswer.Yes, YesNoToAllAnswer.YesToAll, YesNoToAllAnswer.No, YesNoToAllAnswer.NoToAll })
            {
                Button button = new Button { Text = TextManager.Current["MBAnswer" + answer] };
                YesNoToAllAnswer chosen = answer;
                button.Click += (s, e) => { m_answer = chosen; DialogResult = DialogResult.OK; };
                buttons.Controls.Add(button);
            }
            Controls.Add(m_question);
            Controls.Add(buttons);
        }

        public bool AskFirst { get; private set; }
        public IWin32Window OwnerWindow { get; private set; }

        public YesNoToAllAnswer Ask(string aQuestion)
        {
            m_question.Text = aQuestion;
            m_answer = YesNoToAllAnswer.No;
            ShowDialog(OwnerWindow);
            return m_answer;
        }
    }
}

namespace Syrofen.ModelBuilder.Forms
{
    /// <summary>
    /// The status window of a sync, titled with its connection.
    /// </summary>
    public class ModelBuilderStatusManagerForm : StatusManagerForm
    {
        public ModelBuilderStatusManagerForm(StatusManager aStatusManager, HtmlHelp aHtmlHelp, IExternalDatabaseLink aLink)
            : base(aStatusManager)
        {
            HtmlHelp = aHtmlHelp;
            Text = aStatusManager.Label + " - " + ((Syrofen.Framework.Support.IManagedElement)aLink).Label;
        }

        public HtmlHelp HtmlHelp { get; private set; }
    }
}
