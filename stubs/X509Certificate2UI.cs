// Stand-in for Windows' certificate picker (X509Certificate2UI.SelectFromCollection), which Mono
// does not implement. Compiled into EDEKDLL only where the OS is not Windows: a WinForms dialog that
// lists the certificates (subject, issuer, valid to) with OK (Enter) and Cancel (Escape).
using System.Windows.Forms;

namespace System.Security.Cryptography.X509Certificates
{
    public static class X509Certificate2UI
    {
        /// <summary>
        /// Returns the chosen certificate (all chosen ones with MultiSelection), or an empty
        /// collection on Cancel.
        /// </summary>
        public static X509Certificate2Collection SelectFromCollection(X509Certificate2Collection certificates, string title, string message, X509SelectionFlag selectionFlag)
        {
            // A null collection throws NullReferenceException at the loop below, and a
            // selectionFlag outside the enum is shown as single selection. The .NET Framework
            // class instead throws ArgumentNullException or ArgumentException before any dialog
            // opens.
            X509Certificate2Collection chosen = new X509Certificate2Collection();
            using (Form form = new Form())
            {
                form.Text = title;
                form.Width = 640;
                form.Height = 360;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.KeyPreview = true;

                ListView list = new ListView();
                list.View = View.Details;
                list.FullRowSelect = true;
                list.HideSelection = false;
                list.MultiSelect = selectionFlag == X509SelectionFlag.MultiSelection;
                list.Dock = DockStyle.Fill;
                list.Columns.Add("Wystawiony dla", 240);
                list.Columns.Add("Wystawiony przez", 240);
                list.Columns.Add("Ważny do", 120);
                foreach (X509Certificate2 certificate in certificates)
                {
                    ListViewItem item = new ListViewItem(new[] { certificate.Subject, certificate.Issuer, certificate.NotAfter.ToShortDateString() });
                    item.Tag = certificate;
                    list.Items.Add(item);
                }
                if (list.Items.Count > 0)
                    list.Items[0].Selected = true;

                Label label = new Label();
                label.Text = message;
                label.Dock = DockStyle.Top;
                label.Height = 32;

                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                Button cancel = new Button();
                cancel.Text = "Anuluj";
                cancel.DialogResult = DialogResult.Cancel;
                FlowLayoutPanel buttons = new FlowLayoutPanel();
                buttons.FlowDirection = FlowDirection.RightToLeft;
                buttons.Dock = DockStyle.Bottom;
                buttons.Height = 36;
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);

                form.Controls.Add(list);
                form.Controls.Add(label);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                if (form.ShowDialog() == DialogResult.OK)
                {
                    foreach (ListViewItem item in list.SelectedItems)
                        chosen.Add((X509Certificate2)item.Tag);
                }
            }
            return chosen;
        }
    }
}
