// Stand-in host: form models, application events, user notifications and the message boxes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Syrofen.Calculations.Support;
using Syrofen.Domain;
using Syrofen.Framework.Manager;
using Syrofen.Framework.Support;

namespace Syrofen.Framework.Application
{
    public enum ApplicationChangeType
    {
        AnalysisStarted,
        AnalysisFailed,
        AnalysisFinished,
        ShowingReport,
        ShowReportFinished,
        SelectionModelStarting,
        SelectionModelFinished,
        ProjectClosing,
        ProjectOpened
    }

    public class ApplicationChangedArgs : EventArgs
    {
        public ApplicationChangedArgs(ApplicationChangeType aChangeType)
        {
            ChangeType = aChangeType;
        }

        public ApplicationChangeType ChangeType { get; private set; }
    }

    public delegate void ApplicationChangedHandler(object sender, ApplicationChangedArgs e);

    public interface IApplicationEventChannel
    {
        event ApplicationChangedHandler ApplicationChanged;
        void NotifyApplicationChanged(object aSender, ApplicationChangeType aApplicationChangeType);
    }

    /// <summary>
    /// Tells listeners what the application is doing (an analysis, a report, a selection).
    /// </summary>
    public class ApplicationEventChannel : IApplicationEventChannel
    {
        public event ApplicationChangedHandler ApplicationChanged;

        public void NotifyApplicationChanged(object aSender, ApplicationChangeType aApplicationChangeType)
        {
            if (ApplicationChanged != null)
            {
                ApplicationChanged(aSender, new ApplicationChangedArgs(aApplicationChangeType));
            }
        }
    }

    public delegate void ZoomToElementHandler(int aElementID);

    /// <summary>
    /// The user notifications of a project, as the host's notification list shows them.
    /// </summary>
    public class UserNotificationManager : ICollectionFieldListManager
    {
        private readonly List<UserNotification> m_userNotifications = new List<UserNotification>();

        public event EventHandler Refreshed;

        public IList<UserNotification> UserNotifications
        {
            get { return m_userNotifications; }
        }

        public int Count
        {
            get { return m_userNotifications.Count; }
        }

        public void AddRange(IEnumerable<UserNotification> aUserNotifications)
        {
            m_userNotifications.AddRange(aUserNotifications);
        }

        public void Clear()
        {
            m_userNotifications.Clear();
        }

        public void Refresh()
        {
            if (Refreshed != null)
            {
                Refreshed(this, EventArgs.Empty);
            }
        }

        public Syrofen.Support.Support.IField Field(string aName)
        {
            throw new NotSupportedException();
        }

        public int Add()
        {
            throw new NotSupportedException();
        }

        public void Delete(int aIndex)
        {
            m_userNotifications.RemoveAt(aIndex);
        }
    }

    /// <summary>
    /// The model behind a form: its name, help id and label, and the application it runs in.
    /// </summary>
    public abstract class SyrofenFormModel : IDisposable
    {
        protected SyrofenFormModel(string aName, IApplicationModel aApplicationModel)
        {
            Name = aName;
            ApplicationModel = aApplicationModel;
        }

        public string Name { get; private set; }
        public IApplicationModel ApplicationModel { get; private set; }

        public IDomainApplicationModel DomainApplicationModel
        {
            get { return (IDomainApplicationModel)ApplicationModel; }
        }

        public virtual string HelpId
        {
            get { return string.Empty; }
        }

        public virtual string Label
        {
            get { return Syrofen.Support.Support.TextManager.Current[Name]; }
        }

        public NumericPresentationManager CurrentNumericPresentationManager
        {
            get { return ApplicationModel.ProjectManager.CurrentProject.NumericPresentationManager; }
        }

        public virtual void Dispose()
        {
        }
    }
}

namespace Syrofen.Framework.Windows.Forms.Library
{
    /// <summary>
    /// The questions whose answer the user may keep.
    /// </summary>
    public enum PromptKey
    {
        ClearUndoForModelBuilderImportPrompt
    }

    /// <summary>
    /// Message boxes. The host shows them; a caller may set Handler to take them instead (the
    /// tests record them).
    /// </summary>
    public static class MessageBoxLibrary
    {
        public static Action<string, string> Handler { get; set; }

        /// <summary>
        /// Takes the questions instead of a message box when set.
        /// </summary>
        public static Func<string, DialogResult> ResponseHandler { get; set; }

        public static void ShowInfo(string aMessage, string aCaption)
        {
            if (Handler != null)
            {
                Handler(aMessage, aCaption);
                return;
            }
            MessageBox.Show(aMessage, aCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Asks whether to delete; the deletion can be undone.
        /// </summary>
        public static DialogResult ShowDeleteUndoConfirmationResponseMessageBox(IWin32Window aOwner)
        {
            string question = Syrofen.Support.Support.TextManager.Current["DeleteUndoConfirmation"];
            if (ResponseHandler != null)
            {
                return ResponseHandler(question);
            }
            return MessageBox.Show(aOwner, question, Syrofen.Support.Support.TextManager.Current["tooltipDelete"], MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Asks a Yes/No question. The stand-in keeps no answers, so it asks each time: the
        /// response handler answers when set; with only Handler set, it is told the question and
        /// the default answer is taken.
        /// </summary>
        public static DialogResult ShowStoredResponseMessageBox(PromptKey aKey, DialogResult aDefaultResponse, IWin32Window aOwner, string aMessage, string aCaption)
        {
            if (ResponseHandler != null)
            {
                return ResponseHandler(aMessage);
            }
            if (Handler != null)
            {
                Handler(aMessage, aCaption);
                return aDefaultResponse;
            }
            return MessageBox.Show(aOwner, aMessage, aCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                aDefaultResponse == DialogResult.No ? MessageBoxDefaultButton.Button2 : MessageBoxDefaultButton.Button1);
        }

        public static void ShowInfo(IWin32Window aOwner, string aMessage, string aCaption)
        {
            if (Handler != null)
            {
                Handler(aMessage, aCaption);
                return;
            }
            MessageBox.Show(aOwner, aMessage, aCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowWarning(IWin32Window aOwner, string aMessage, string aCaption)
        {
            if (Handler != null)
            {
                Handler(aMessage, aCaption);
                return;
            }
            MessageBox.Show(aOwner, aMessage, aCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ShowWarning(string aMessage, string aCaption)
        {
            if (Handler != null)
            {
                Handler(aMessage, aCaption);
                return;
            }
            MessageBox.Show(aMessage, aCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    /// <summary>
    /// Shows forms, and enables and disables the windows that own them.
    /// </summary>
    public static class FormLibrary
    {
        public static void Show(Form aForm, IWin32Window aOwner)
        {
            aForm.Owner = aOwner as Form;
            aForm.Show();
        }

        public static DialogResult ShowDialog(Form aForm, IWin32Window aOwner, bool aCenterOnOwner)
        {
            aForm.StartPosition = aCenterOnOwner ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            return aForm.ShowDialog(aOwner);
        }

        public static void EnableOwnerWindow(object aOwnerWindow)
        {
            Control control = aOwnerWindow as Control;
            if (control != null)
            {
                control.Enabled = true;
            }
        }

        public static void DisableOwnerWindow(object aOwnerWindow)
        {
            Control control = aOwnerWindow as Control;
            if (control != null)
            {
                control.Enabled = false;
            }
        }
    }
}
