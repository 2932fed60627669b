// Stand-in host: the map's pick assistant is not rebuilt; this is a checked list of the pipes
// that can be picked, whose OK or Cancel ends the pick.
using System;
using System.Windows.Forms;
using Syrofen.Domain;
using Syrofen.Mapping.Application;
using Syrofen.Support.Support;

namespace Syrofen.Mapping.Forms
{
    public class MultiPickAssistWithQueriesForm : Form
    {
        private readonly MultiPickAssistWithQueriesFormModel m_formModel;
        private readonly CheckedListBox m_list = new CheckedListBox();
        private readonly HmIDCollection m_ids;
        private bool m_ended;

        public MultiPickAssistWithQueriesForm(MultiPickAssistWithQueriesFormModel aFormModel)
        {
            m_formModel = aFormModel;
            m_ids = aFormModel.SelectableIds;
            Text = TextManager.Current["MultiPickTitle"];
            Width = 300;
            Height = 400;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = TextManager.Current["Cancel"], Name = "buttonCancel" };
            Button ok = new Button { Text = TextManager.Current["OK"], Name = "buttonOK" };
            cancel.Click += (s, e) => End(true);
            ok.Click += (s, e) => End(false);
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            m_list.Dock = DockStyle.Fill;
            m_list.CheckOnClick = true;
            IDomainDataSetSearch search = (IDomainDataSetSearch)aFormModel.MultipleSelect.DomainDataSet;
            foreach (int id in m_ids)
            {
                m_list.Items.Add(search.GetLabelForDomainElementID(id), aFormModel.MultipleSelect.SelectedIds.Contains(id));
            }
            Controls.Add(m_list);
            Controls.Add(buttons);
            FormClosing += (s, e) => End(true);
        }

        public CheckedListBox List
        {
            get { return m_list; }
        }

        /// <summary>
        /// Ends the pick once: OK with the checked pipes, Cancel without.
        /// </summary>
        public void End(bool aCancelled)
        {
            if (m_ended)
            {
                return;
            }
            m_ended = true;
            if (!aCancelled)
            {
                m_formModel.MultipleSelect.SelectedIds.Clear();
                foreach (int index in m_list.CheckedIndices)
                {
                    m_formModel.MultipleSelect.SelectedIds.Add(m_ids[index]);
                }
            }
            m_formModel.MultipleSelect.EndSelection(aCancelled);
            if (!IsDisposed)
            {
                Close();
            }
        }
    }
}
