// Stand-in for the SpaceClaim program, which these machines lack: it opens a document of named components,
// loads the add-ins whose manifests lie beside it, shows their ribbon buttons and raises their context menu.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using SpaceClaim.Api.V11;
using SpaceClaim.Api.V11.Extensibility;
using Application = System.Windows.Forms.Application;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        // This stub never reads the document file: the main part takes the file's name and the
        // components come from the remaining arguments, whereas SpaceClaim loads a document's
        // content from its file.
        Document document = new Document(Path.GetFullPath(args.Length > 0 ? args[0] : "Document.scdoc"));
        foreach (string name in args.Skip(1))
            Component.Create(document.MainPart, new Part(name));
        Window.ActiveWindow = new Window(document);

        Form form = new Form { Text = "SpaceClaim - " + Path.GetFileName(document.Path), Width = 600, Height = 400 };
        ToolStrip ribbon = new ToolStrip();
        TreeView tree = new TreeView { Dock = DockStyle.Fill };
        form.Controls.Add(tree);
        form.Controls.Add(ribbon);

        string folder = AppDomain.CurrentDomain.BaseDirectory;
        foreach (XElement manifest in Directory.GetFiles(folder, "*.Manifest.xml").SelectMany(f => XDocument.Load(f).Descendants("AddIn")))
        {
            object addIn = Assembly.LoadFrom(Path.Combine(folder, (string)manifest.Attribute("assembly")))
                .CreateInstance((string)manifest.Attribute("typename"));
            ((IExtensibility)addIn).Connect();
            (addIn as ICommandExtensibility)?.Initialize();
            form.FormClosed += (s, e) => ((IExtensibility)addIn).Disconnect();
            string customUI = (addIn as IRibbonExtensibility)?.GetCustomUI();
            if (customUI == null)
                continue;
            foreach (XElement button in XDocument.Parse(customUI).Descendants().Where(x => x.Name.LocalName == "button"))
            {
                Command command = Command.GetCommand((string)button.Attribute("command"));
                ToolStripButton item = new ToolStripButton(command.Text, command.Image, (s, e) => Run(command)) { ToolTipText = command.Hint };
                Application.Idle += (s, e) => { command.Update(); item.Enabled = command.IsEnabled; };
                ribbon.Items.Add(item);
            }
        }

        TreeNode root = tree.Nodes.Add(document.MainPart.Name);
        root.Tag = document.MainPart;
        foreach (Component component in document.MainPart.Components)
            root.Nodes.Add(component.Content.Master.Name).Tag = component;
        root.Expand();
        tree.AfterSelect += (s, e) => Window.ActiveWindow.ActiveContext.SingleSelection = (IDocObject)e.Node.Tag;
        tree.NodeMouseClick += (s, e) =>
        {
            if (e.Button != MouseButtons.Right)
                return;
            tree.SelectedNode = e.Node;
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (var group in SpaceClaim.Api.V11.Application.OpenContextMenu().Groups)
            {
                if (menu.Items.Count > 0)
                    menu.Items.Add(new ToolStripSeparator());
                foreach (Command command in group)
                    menu.Items.Add(command.Text, command.Image, (s2, e2) => Run(command));
            }
            menu.Show(tree, e.Location);
        };
        Application.Run(form);
    }

    static void Run(Command command)
    {
        try { command.Execute(); }
        catch (Exception e) { MessageBox.Show(e.Message, "SpaceClaim", MessageBoxButtons.OK, MessageBoxIcon.Error); }
    }
}
