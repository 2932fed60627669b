/*
 * A three-page import wizard. InitializeBindings builds the pages from models that the form model
 * creates, ShowPage swaps the current page's control into panelPage, and one Click handler routes
 * the four buttons by their Tag. The shared m_pageIndex drives CurrentPageControl and the button
 * states. Next and Finish must pass LeavePage, so the current page can refuse, while Back skips
 * that check. Finish has the form model import with the analysis id and table format, commits, and
 * sets DialogResult from the import result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Syrofen.Framework.Windows.Forms;
using Syrofen.Framework.Windows.Forms.Components;
using Syrofen.Framework.Windows.Forms.Forms;
using Syrofen.Support.Support;
using Syrofen.Water.PipeBreak.Application.Import;
using Syrofen.Water.PipeBreak.UserControls.Import;

namespace Syrofen.Water.PipeBreak.Forms.Import
{
   /// <summary>
   /// The pipe break import wizard: the source and its table, the options, and the columns of
   /// the pipe break fields. Finish imports into the analysis's representative scenario, or into
   /// the wizard model's alternative when no analysis is given (0).
   /// </summary>
   public class PipeBreakWizardForm : SyrofenForm
   {
      /// <summary>
      /// Passed unchanged to ForgeModel on Finish.
      /// </summary>
      private readonly int m_pipeBreakAnalysisID;
      private WizardPage[] m_pages;
      /// <summary>
      /// Stays -1 until InitializeBindings shows page 0. CurrentPageControl indexes m_pages with
      /// it, so it must not be read before then.
      /// </summary>
      private int m_pageIndex = -1;

      private Label labelTitle;
      private Label labelDescription;
      private Panel panelPage;
      private FlowLayoutPanel panelButtons;
      private Button buttonBack;
      private Button buttonNext;
      private Button buttonFinish;
      private Button buttonCancel;

      #region [ Life Cycle ]

      public PipeBreakWizardForm(PipeBreakWizardFormModel formModel, int pipeBreakAnalysisID) : base(formModel)
      {
         m_pipeBreakAnalysisID = pipeBreakAnalysisID;
         InitializeComponent();
      }

      /// <summary>
      /// Each Tag selects the case in button_Click and also builds the text key: "PipeBreakWizard"
      /// + "Next" gives "PipeBreakWizardNext". With RightToLeft flow, Cancel, added first, sits
      /// rightmost, so left to right the buttons read Back, Next, Finish, Cancel. Adding the Fill
      /// panel first and the edge controls after lets those controls take their space before
      /// panelPage fills the rest.
      /// </summary>
      private void InitializeComponent()
      {
         labelTitle = new Label { Dock = DockStyle.Top, Height = 22, Font = new Font(Font, FontStyle.Bold), Name = "labelTitle" };
         labelDescription = new Label { Dock = DockStyle.Top, Height = 30, Name = "labelDescription" };
         panelPage = new Panel { Dock = DockStyle.Fill, Name = "panelPage" };
         panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft, Name = "panelButtons" };
         buttonCancel = new Button { Tag = "Cancel", Name = "buttonCancel", DialogResult = DialogResult.Cancel };
         buttonFinish = new Button { Tag = "Finish", Name = "buttonFinish" };
         buttonNext = new Button { Tag = "Next", Name = "buttonNext" };
         buttonBack = new Button { Tag = "Back", Name = "buttonBack" };
         foreach (Button button in new[] { buttonCancel, buttonFinish, buttonNext, buttonBack })
         {
            button.Click += button_Click;
            panelButtons.Controls.Add(button);
         }
         ClientSize = new Size(660, 540);
         Controls.Add(panelPage);
         Controls.Add(labelDescription);
         Controls.Add(labelTitle);
         Controls.Add(panelButtons);
         CancelButton = buttonCancel;
         FormBorderStyle = FormBorderStyle.FixedDialog;
         MinimizeBox = false;
         MaximizeBox = false;
         ShowInTaskbar = false;
         StartPosition = FormStartPosition.CenterParent;
         Name = "PipeBreakWizardForm";
      }

      #endregion

      #region [ Initialize ]

      protected override void InitializeBindings()
      {
         // Back and Next walk the pages in this array order, and each page gets a new model from
         // the form model.
         m_pages = new WizardPage[]
         {
            new PipeBreakImportWizardPage1(PipeBreakWizardFormModel.NewPage1Model()),
            new PipeBreakImportWizardPage2(PipeBreakWizardFormModel.NewPage2Model()),
            new PipeBreakImportWizardPage3(PipeBreakWizardFormModel.NewPage3Model())
         };
         // forward is true, so the first page is activated as if it were reached by Next.
         ShowPage(0, true);
      }

      protected override void InitializeText()
      {
         Text = FormModel.Label;
         foreach (Control button in panelButtons.Controls)
         {
            button.Text = TextManager.Current["PipeBreakWizard" + button.Tag];
         }
      }

      protected override void InitializeVisually()
      {
         Icon = (Icon)GraphicResourceManager.Current["pipebreakimport"];
      }

      #endregion

      #region [ Properties ]

      private PipeBreakWizardFormModel PipeBreakWizardFormModel
      {
         get { return FormModel as PipeBreakWizardFormModel; }
      }

      private IWizardPageControl CurrentPageControl
      {
         get { return m_pages[m_pageIndex].WizardPageControl; }
      }

      #endregion

      #region [ Pages ]

      /// <summary>
      /// Makes a page current: its control is told before and after it is shown, and the
      /// buttons follow the page.
      /// </summary>
      private void ShowPage(int index, bool forward)
      {
         WizardPage page = m_pages[index];
         Control control = (Control)page.WizardPageControl;
         // OnPreActivate runs before the control is placed, and OnPostActivate runs after both
         // placing and updating m_pageIndex, so the post hook finds its own page current.
         page.WizardPageControl.OnPreActivate(forward);
         // Controls.Clear removes the previous page's control without disposing it, so that page
         // keeps its state when it is shown again.
         panelPage.Controls.Clear();
         control.Dock = DockStyle.Fill;
         panelPage.Controls.Add(control);
         m_pageIndex = index;
         page.WizardPageControl.OnPostActivate(forward);
         labelTitle.Text = page.WizardPageModel.Title;
         labelDescription.Text = page.WizardPageModel.Description;
         // Back is off on page 0 or when the page refuses it. Next is off on the last page (index
         // 2 of 3). Finish follows only the page model, so it can be on before the last page.
         buttonBack.Enabled = index > 0 && page.WizardPageControl.QueryBackButtonEnable();
         buttonNext.Enabled = index < m_pages.Length - 1;
         buttonFinish.Enabled = page.WizardPageModel.IsFinishEnabled;
         // The focus starts on the buttons: Mono's DataGrid fails when it loses the focus while
         // it has no data source, as the pages' previews do at first.
         ActiveControl = buttonNext.Enabled ? buttonNext : buttonFinish;
      }

      /// <summary>
      /// The current page may refuse to be left (it tells the user why).
      /// </summary>
      private bool LeavePage()
      {
         if (!CurrentPageControl.QueryDeactivate())
         {
            return false;
         }
         // OnPreDeactivate runs only after the page has accepted QueryDeactivate.
         CurrentPageControl.OnPreDeactivate();
         return true;
      }

      #endregion

      #region Event Handlers of Controls

      private void button_Click(object sender, EventArgs e)
      {
         // A tag with no case falls through to default and does nothing.
         switch ((string)((Control)sender).Tag)
         {
            case "Back":
               // Back tells the page it is leaving but never asks QueryDeactivate, so a page whose
               // input it would refuse can still be left backwards.
               CurrentPageControl.OnPreDeactivate();
               ShowPage(m_pageIndex - 1, false);
               break;
            case "Next":
               if (LeavePage())
               {
                  ShowPage(m_pageIndex + 1, true);
               }
               break;
            case "Finish":
               if (LeavePage())
               {
                  bool imported = PipeBreakWizardFormModel.ForgeModel(this, HtmlHelp, m_pipeBreakAnalysisID, PipeBreakWizardFormModel.TableFormat);
                  // Commit runs whether or not the import succeeded; only the dialog result
                  // differs.
                  PipeBreakWizardFormModel.Commit();
                  // Setting DialogResult closes the form when it is shown as a dialog, and Cancel
                  // tells the caller that nothing was imported.
                  DialogResult = imported ? DialogResult.OK : DialogResult.Cancel;
               }
               break;
            default:
               break;
         }
      }

      #endregion
   }
}
