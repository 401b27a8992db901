/*
 * A dialog that stores a named file path or URL as a text attribute keyed
 * "SCPDMContextMenuOpenURL_" plus the name, on the selected component or part. The constructor
 * lays out the controls by hand, and with no valid licence it disables them and shows where
 * license.xml belongs. Browse only fills the path box. Link reads both boxes and the active
 * window's single selection, rejects incomplete input, then writes the attribute in a write block
 * and closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SpaceClaim.Api.V11;
namespace SCPDMAddin
{
    internal class LinkFileForm : Form
    {
        internal TextBox nameTextBox = new TextBox();
        internal TextBox pathTextBox = new TextBox();
        internal Button browseButton = new Button();
        internal Button linkButton = new Button();

        public LinkFileForm(bool _isValidLicense)
        {
            Text = SCPDMGlobalClass.GetProductName() + " " + SCPDMGlobalClass.GetVersion();
            ClientSize = new Size(430, 135);
            Controls.Add(new Label { Text = "Name", Location = new Point(10, 13), AutoSize = true });
            Controls.Add(new Label { Text = "File Path/URL", Location = new Point(10, 43), AutoSize = true });
            nameTextBox.SetBounds(110, 10, 310, 20);
            pathTextBox.SetBounds(110, 40, 225, 20);
            browseButton.SetBounds(345, 38, 75, 24);
            browseButton.Text = "Browse...";
            browseButton.Click += BrowseButton_Click;
            linkButton.SetBounds(345, 70, 75, 24);
            linkButton.Text = "Link";
            linkButton.Click += LinkButton_Click;
            Controls.AddRange(new Control[] { nameTextBox, pathTextBox, browseButton, linkButton });
            if (!_isValidLicense)
            {
                // Every input is disabled, so Link can't be clicked; the notice names the same
                // folder that CheckLicense reads license.xml from.
                nameTextBox.Enabled = pathTextBox.Enabled = browseButton.Enabled = linkButton.Enabled = false;
                Controls.Add(new Label
                {
                    Text = "No valid license found. Place license.xml in " + SCPDMGlobalClass.GetAddinCommonAppDataDir(),
                    Bounds = new Rectangle(10, 100, 410, 30)
                });
            }
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog _dialog = new OpenFileDialog();
            if (_dialog.ShowDialog() == DialogResult.OK)
                pathTextBox.Text = _dialog.FileName;
        }

        private void LinkButton_Click(object sender, EventArgs e)
        {
            string _name = nameTextBox.Text;
            string _url = pathTextBox.Text;
            //the selected Component, else the selected Part
            Component _component = Window.ActiveWindow.ActiveContext.SingleSelection as Component;
            // A selection that is not itself a Component falls back to its Master; the null check
            // skips that when nothing is selected.
            if (_component == null && Window.ActiveWindow.ActiveContext.SingleSelection != null)
                _component = Window.ActiveWindow.ActiveContext.SingleSelection.Master as Component;
            Part _mainPart = Window.ActiveWindow.ActiveContext.SingleSelection as Part;

            // An empty name or path, or a selection that yields neither target, shows an error and
            // returns before Close, so the form stays open for correction.
            if ((_component == null && _mainPart == null) || string.IsNullOrEmpty(_name) || string.IsNullOrEmpty(_url))
            {
                MessageBox.Show("Select a Component or Part, and enter a Name and a File Path/URL", "SC-PDM",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Task _task = new Task(
                () =>
                {
                    // The component takes precedence, and the part is written only when no
                    // component was found. For example, the name Drawing gives the key
                    // SCPDMContextMenuOpenURL_Drawing, so links with different names are kept as
                    // separate attributes.
                    if (_component != null)
                        _component.SetTextAttribute("SCPDMContextMenuOpenURL_" + _name, _url);
                    else
                        _mainPart.SetTextAttribute("SCPDMContextMenuOpenURL_" + _name, _url);
                });
            // Close comes after ExecuteTask returns, so an exception from the write block leaves
            // the form open.
            WriteBlock.ExecuteTask("SCPDMAddin.SetTextAttribute", _task);
            Close();
        }
    }
}
