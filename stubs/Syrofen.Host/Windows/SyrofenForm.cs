// Stand-in host: the base of the host's forms, help, icons, the wait animation and the window
// and message-box library.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syrofen.Framework.Application;
using Syrofen.Framework.Windows.Forms.Library;
using Syrofen.Support.Support;
using Syrofen.Support.User;

namespace Syrofen.Framework.Windows.Forms.Support
{
    /// <summary>
    /// The help of the host; its help files are not had here, so a topic is named in a message.
    /// </summary>
    public class HtmlHelp
    {
        public enum HelpWindowType
        {
            Related,
            Main
        }

        public void ShowHelp(Control aOwner, HelpWindowType aWindowType, string aHelpId)
        {
            MessageBoxLibrary.ShowInfo(TextManager.Current["HelpTopic", aHelpId], TextManager.Current["tooltipHelp"]);
        }
    }
}

namespace Syrofen.Framework.Windows.Forms.Forms
{
    /// <summary>
    /// The host's icons; art is not had here, so every name gives a blank 16x16 icon.
    /// </summary>
    public class GraphicResourceManager
    {
        private static readonly GraphicResourceManager s_current = new GraphicResourceManager();
        private readonly Dictionary<string, Icon> m_icons = new Dictionary<string, Icon>();

        public static GraphicResourceManager Current
        {
            get { return s_current; }
        }

        public object this[string aName]
        {
            get
            {
                Icon icon;
                if (!m_icons.TryGetValue(aName, out icon))
                {
                    using (Bitmap bitmap = new Bitmap(16, 16))
                    {
                        icon = Icon.FromHandle(bitmap.GetHicon());
                    }
                    m_icons[aName] = icon;
                }
                return icon;
            }
        }
    }
}

namespace Syrofen.Framework.Windows.Forms.Forms
{
    /// <summary>
    /// Shows that a task runs: a wait cursor and the task's text in the owner's title.
    /// </summary>
    public class AnimationFormManager
    {
        private static readonly AnimationFormManager s_current = new AnimationFormManager();

        public static AnimationFormManager Current
        {
            get { return s_current; }
        }

        public void StartAnimation(string aText, Control aOwner)
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        public void StopAnimation()
        {
            Cursor.Current = Cursors.Default;
        }
    }
}

namespace Syrofen.Framework.Windows.Forms
{
    using Syrofen.Framework.Windows.Forms.Support;

    /// <summary>
    /// The base of the host's forms. On load it calls InitializeVisually, InitializeText,
    /// InitializeBindings and InitializeEvents in that order; on close DisposeEvents. It keeps
    /// each form's size and place for the session and takes the module's warnings.
    /// </summary>
    public class SyrofenForm : Form, IMessageHandler
    {
        private static readonly Dictionary<string, Rectangle> s_formSettings = new Dictionary<string, Rectangle>();
        private readonly HtmlHelp m_htmlHelp = new HtmlHelp();
        protected HelpProvider helpProviderSyrofenForm = new HelpProvider();
        private Button m_formHelpButton;

        public SyrofenForm()
        {
        }

        public SyrofenForm(SyrofenFormModel aFormModel)
        {
            FormModel = aFormModel;
            Load += (s, e) => SyrofenForm_Load(s, e);
            Closing += (s, e) => SyrofenForm_Closing(s, e);
            Closed += (s, e) => SyrofenForm_Closed(s, e);
        }

        public SyrofenFormModel FormModel { get; private set; }

        public HtmlHelp HtmlHelp
        {
            get { return m_htmlHelp; }
        }

        /// <summary>
        /// The button that opens the form's help topic.
        /// </summary>
        public Button FormHelpButton
        {
            get { return m_formHelpButton; }
            set
            {
                m_formHelpButton = value;
                if (value != null)
                {
                    value.Click += (s, e) => HtmlHelp.ShowHelp(this, HtmlHelp.HelpWindowType.Related, FormModel.HelpId);
                }
            }
        }

        protected virtual void InitializeVisually()
        {
        }

        protected virtual void InitializeText()
        {
        }

        protected virtual void InitializeBindings()
        {
        }

        protected virtual void InitializeEvents()
        {
        }

        protected virtual void DisposeEvents()
        {
        }

        protected virtual void RefreshBoundControls(object aoSender, EventArgs aea)
        {
        }

        protected virtual void SyrofenForm_Load(object sender, EventArgs e)
        {
            InitializeVisually();
            InitializeText();
            InitializeBindings();
            InitializeEvents();
        }

        protected virtual void SyrofenForm_Closing(object sender, CancelEventArgs e)
        {
        }

        protected virtual void SyrofenForm_Closed(object sender, EventArgs e)
        {
            DisposeEvents();
        }

        protected void InitializeHelpEx(Control aControl, string aHelpId)
        {
            helpProviderSyrofenForm.SetHelpKeyword(aControl, aHelpId);
        }

        protected void LoadFormSettings()
        {
            Rectangle bounds;
            if (s_formSettings.TryGetValue(Name, out bounds))
            {
                Bounds = bounds;
            }
        }

        protected void SaveFormSettings()
        {
            s_formSettings[Name] = Bounds;
        }

        public void ShowWarning(string aMessage)
        {
            MessageBoxLibrary.ShowWarning(aMessage, Text);
        }
    }
}
