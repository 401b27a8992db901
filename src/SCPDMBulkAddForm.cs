/*
 * A dialog that, in one write block, links the part of each of the main part's direct components
 * with every file in a chosen folder whose name, without extension, equals the part's name. Browse
 * fills the folder box. Link checks that the folder exists, runs the matching loop, reports how
 * many links it wrote and closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SpaceClaim.Api.V11;
namespace SCPDMAddin
{
    internal class SCPDMBulkAddForm : Form
    {
        internal TextBox folderTextBox = new TextBox();
        internal Button browseButton = new Button();
        internal Button linkButton = new Button();

        public SCPDMBulkAddForm()
        {
            Text = SCPDMGlobalClass.GetProductName() + " " + SCPDMGlobalClass.GetVersion();
            ClientSize = new Size(430, 75);
            Controls.Add(new Label { Text = "Folder", Location = new Point(10, 13), AutoSize = true });
            folderTextBox.SetBounds(60, 10, 275, 20);
            browseButton.SetBounds(345, 8, 75, 24);
            browseButton.Text = "Browse...";
            browseButton.Click += BrowseButton_Click;
            linkButton.SetBounds(345, 40, 75, 24);
            linkButton.Text = "Link";
            linkButton.Click += LinkButton_Click;
            Controls.AddRange(new Control[] { folderTextBox, browseButton, linkButton });
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog _dialog = new FolderBrowserDialog();
            if (_dialog.ShowDialog() == DialogResult.OK)
                folderTextBox.Text = _dialog.SelectedPath;
        }

        private void LinkButton_Click(object sender, EventArgs e)
        {
            string _folder = folderTextBox.Text;
            // An empty box also fails this check; the document is left untouched and the form
            // stays open.
            if (!Directory.Exists(_folder))
            {
                MessageBox.Show("Folder Not Found", "SC-PDM", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // This is incremented inside the task and shown after ExecuteTask returns. It counts
            // attributes written, so a file matched by the parts of two components counts twice.
            int _count = 0;
            //link the SC Doc of each component with the files of the same name
            Task _task = new Task(
                () =>
                {
                    foreach (Component _component in Window.ActiveWindow.Document.MainPart.Components)
                    {
                        // The attribute goes on the component's master part, not on the component
                        // itself.
                        Part _part = _component.Content.Master;
                        // The folder is listed again for every component, and subfolders are not
                        // searched.
                        foreach (string _file in Directory.GetFiles(_folder))
                        {
                            // The comparison is exact and case-sensitive: for part Bracket,
                            // Bracket.pdf and Bracket.step match but Bracket2.pdf does not. The
                            // key uses the full file name, so those two matches don't overwrite
                            // each other.
                            if (Path.GetFileNameWithoutExtension(_file) == _part.Name)
                            {
                                _part.SetTextAttribute("SCPDMContextMenuOpenURL_" + Path.GetFileName(_file), _file);
                                _count++;
                            }
                        }
                    }
                });
            WriteBlock.ExecuteTask("SCPDMAddin.SetTextAttribute", _task);
            MessageBox.Show(_count + " Links Made", "SC-PDM");
            Close();
        }
    }
}
