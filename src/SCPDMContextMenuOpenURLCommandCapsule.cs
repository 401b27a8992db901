/*
 * Context-menu command that opens the file or URL held in one text attribute of a component or
 * part. OnExecute opens the value directly when it is an existing file or a well-formed absolute
 * URI. Otherwise it looks for a file with the same name in the active document's folder and, if
 * one is found, writes that path back into the attribute and then opens it. The name given to the
 * constructor is the attribute key, used both as the command name and as the source of the label.
 */
using System;
using SpaceClaim.Api.V11;
using SpaceClaim.Api.V11.Extensibility;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
namespace SCPDMAddin
{
    internal class SCPDMContextMenuOpenURLCommandCapsule : CommandCapsule
    {
        private string url;
        internal string URL
        {
            set { url = value; }
            get { return url; }
        }
        /// <summary>
        /// Only one of component and mainPart is set, depending on which constructor ran; OnExecute
        /// writes to whichever is non-null.
        /// </summary>
        private Component component;
        private Part mainPart;
        private string name;

        /// <summary>
        /// The label _text is also passed to the base capsule as the hint text.
        /// </summary>
        public SCPDMContextMenuOpenURLCommandCapsule(string _name, string _text, 
            string _url, Component _component)
            : base(_name, _text, Properties.Resources.page_go, _text)
        {
            name = _name;
            url = _url;
            component = _component;
        }

        public SCPDMContextMenuOpenURLCommandCapsule(string _name, string _text, 
            string _url, Part _mainPart)
            : base(_name, _text, Properties.Resources.page_go, _text)
        {
            name = _name;
            url = _url;
            mainPart = _mainPart;
        }

        protected override void OnUpdate(Command command)
        {
            command.IsEnabled = Window.ActiveWindow != null;
        }

        protected override void OnExecute(Command command, ExecutionContext context, System.Drawing.Rectangle buttonRect)
        {
            //if its a file and can be located, open it
            if (File.Exists(url))
                Process.Start(url);
            //if its a URL, open it
            else if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                Process.Start(url);
            //find the new path of the linked file, and update the attrib
            else
            {
                // Reached only when the value is neither an existing file nor an absolute URI, for
                // example a path whose file has since moved.
                string _newPath = GetNewPathOfTheLinkedFile(url);
                if (string.IsNullOrEmpty(_newPath))
                {
                    MessageBox.Show("File Not Found or Incorrect in File Path/URL", "SC-PDM", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // The key is rebuilt from its label, so for a key starting with
                    // SCPDMContextMenuOpenURL_ the same attribute is overwritten rather than a new
                    // one added.
                    string _text = name.Substring(24);
                    if (component != null)
                    {
                        string _operation = "SCPDMAddin.SetTextAttribute";
                        WriteBlock.ExecuteTask(_operation,
                                () =>
                                {
                                    component.SetTextAttribute("SCPDMContextMenuOpenURL_" + _text, _newPath);
                                });
                    }
                    else if (mainPart != null)
                    {
                        string _operation = "SCPDMAddin.SetTextAttribute";
                        WriteBlock.ExecuteTask(_operation,
                                () =>
                                {
                                    mainPart.SetTextAttribute("SCPDMContextMenuOpenURL_" + _text, _newPath);
                                });
                    }
                    MessageBox.Show("The path of linked file has been updated");
                    Process.Start(_newPath);
                }
            }
        }

        /// <summary>
        /// Keeps only the file name of the old path and joins it to the active document's folder.
        /// C:\old\spec.pdf with the document at D:\proj\assy.scdoc gives D:\proj\spec.pdf, which is
        /// returned only if that file exists; otherwise the result is an empty string.
        /// </summary>
        private string GetNewPathOfTheLinkedFile(string _oldPath) 
        {
            //get the new document path
            string _dirPath = Path.GetDirectoryName(Window.ActiveWindow.Document.Path);
            //get the filename
            string _fileName = Path.GetFileName(_oldPath);
            //join them
            string _newPath = _dirPath + "\\" + _fileName;
            //check if new PartPath file exist
            if(File.Exists(_newPath))
                return _newPath;
            return ""; //not found
        }
    }
}
