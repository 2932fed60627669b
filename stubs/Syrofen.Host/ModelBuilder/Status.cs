// Stand-in host: the status of a model builder run (its messages, statistics and report
// sections), its progress, and the questions it may ask.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Syrofen.Framework.Windows;
using Syrofen.Support.User;

namespace Syrofen.Framework.Windows
{
    public interface IProgressIndicator
    {
        bool IsAborted { get; set; }
        void Reset();
        void AddTask(string aLabel);
        void IncrementTask();
        void BeginTask(int aSteps);
        void IncrementStep();
        void EndTask();
        void Done();
    }

    /// <summary>
    /// Counts a run's tasks and the steps of the current one.
    /// </summary>
    public class ProgressIndicator : IProgressIndicator
    {
        private readonly List<string> m_tasks = new List<string>();

        public bool IsAborted { get; set; }
        public int CurrentTask { get; private set; }
        public int Steps { get; private set; }
        public int Step { get; private set; }
        public bool IsDone { get; private set; }

        public IList<string> Tasks
        {
            get { return m_tasks; }
        }

        public virtual void Reset()
        {
            m_tasks.Clear();
            CurrentTask = 0;
            Steps = 0;
            Step = 0;
            IsAborted = false;
            IsDone = false;
        }

        public virtual void AddTask(string aLabel)
        {
            m_tasks.Add(aLabel);
        }

        public virtual void IncrementTask()
        {
            CurrentTask++;
        }

        public virtual void BeginTask(int aSteps)
        {
            Steps = aSteps;
            Step = 0;
        }

        public virtual void IncrementStep()
        {
            Step++;
        }

        public virtual void EndTask()
        {
            Step = Steps;
        }

        public virtual void Done()
        {
            IsDone = true;
        }
    }
}

namespace Syrofen.Support.User
{
    public enum UserMessageLevel
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// A message of a run about an element (its id), or about no element.
    /// </summary>
    public class UserMessage
    {
        /// <summary>
        /// The id of a message that is about no element.
        /// </summary>
        public const int MessageNonStatus = -1;

        public UserMessage(UserMessageLevel aLevel, int aId, string aText)
        {
            Level = aLevel;
            Id = aId;
            Text = aText;
        }

        public UserMessageLevel Level { get; private set; }
        public int Id { get; private set; }
        public string Text { get; private set; }

        public override string ToString()
        {
            return Level + ": " + Text;
        }
    }

    /// <summary>
    /// Asks the user a question with the buttons given.
    /// </summary>
    public interface IMessageQuestionHandler
    {
        DialogResult AskQuestion(string aQuestion, string aCaption, MessageBoxButtons aButtons);
    }

    public enum YesNoToAllAnswer
    {
        Yes,
        No,
        YesToAll,
        NoToAll
    }

    /// <summary>
    /// Asks a question that may be answered once for all that follow.
    /// </summary>
    public interface IYesNoToAllPrompt
    {
        YesNoToAllAnswer Ask(string aQuestion);
    }
}

namespace Syrofen.ModelBuilder.Support
{
    public class MessageManager
    {
        private readonly List<UserMessage> m_messages = new List<UserMessage>();

        public IList<UserMessage> Messages
        {
            get { return m_messages; }
        }

        public bool HasMessages
        {
            get { return m_messages.Count > 0; }
        }

        public void AddInfoMessage(int aId, string aText)
        {
            m_messages.Add(new UserMessage(UserMessageLevel.Info, aId, aText));
        }

        public void AddWarningMessage(int aId, string aText)
        {
            m_messages.Add(new UserMessage(UserMessageLevel.Warning, aId, aText));
        }

        public void AddErrorMessage(int aId, string aText)
        {
            m_messages.Add(new UserMessage(UserMessageLevel.Error, aId, aText));
        }
    }

    /// <summary>
    /// A titled list in the report of a run.
    /// </summary>
    public class ReportSection
    {
        public ReportSection(string aTitle, IEnumerable<string> aLines)
        {
            Title = aTitle;
            Lines = aLines.ToList();
        }

        public string Title { get; private set; }
        public IList<string> Lines { get; private set; }
    }

    public class ReportManager
    {
        private readonly List<ReportSection> m_sections = new List<ReportSection>();

        public IList<ReportSection> Sections
        {
            get { return m_sections; }
        }
    }

    /// <summary>
    /// The status of a run: its messages, its statistics (counts by label, in the order first
    /// counted), its report sections and its progress.
    /// </summary>
    public class StatusManager
    {
        private readonly MessageManager m_messageManager = new MessageManager();
        private readonly ReportManager m_reportManager = new ReportManager();
        private readonly List<KeyValuePair<string, int>> m_statistics = new List<KeyValuePair<string, int>>();

        public StatusManager(string aLabel, string aStatusText, IProgressIndicator aProgressIndicator)
        {
            Label = aLabel;
            StatusText = aStatusText;
            ProgressIndicator = aProgressIndicator ?? new ProgressIndicator();
        }

        public string Label { get; private set; }
        public string StatusText { get; private set; }
        public IProgressIndicator ProgressIndicator { get; private set; }

        public MessageManager MessageManager
        {
            get { return m_messageManager; }
        }

        public ReportManager ReportManager
        {
            get { return m_reportManager; }
        }

        public IList<KeyValuePair<string, int>> Statistics
        {
            get { return m_statistics; }
        }

        public void AddInfoMessage(int aId, string aText)
        {
            m_messageManager.AddInfoMessage(aId, aText);
        }

        public void AddWarningMessage(int aId, string aText)
        {
            m_messageManager.AddWarningMessage(aId, aText);
        }

        public void AddErrorMessage(int aId, string aText)
        {
            m_messageManager.AddErrorMessage(aId, aText);
        }

        public void IncrementStatistics(string aLabel, int aCount)
        {
            int index = m_statistics.FindIndex(s => s.Key == aLabel);
            if (index < 0)
            {
                m_statistics.Add(new KeyValuePair<string, int>(aLabel, aCount));
            }
            else
            {
                m_statistics[index] = new KeyValuePair<string, int>(aLabel, m_statistics[index].Value + aCount);
            }
        }

        /// <summary>
        /// The run as text: the status line, the messages, the statistics and the sections.
        /// </summary>
        public IList<string> Lines()
        {
            List<string> lines = new List<string> { StatusText };
            lines.AddRange(m_messageManager.Messages.Select(m => m.ToString()));
            lines.AddRange(m_statistics.Select(s => s.Key + ": " + s.Value));
            foreach (ReportSection section in m_reportManager.Sections)
            {
                lines.Add(section.Title);
                lines.AddRange(section.Lines.Select(l => "    " + l));
            }
            return lines;
        }
    }
}
