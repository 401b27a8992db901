/*
 * Drives the add-in end to end against the SpaceClaim API classes. Each test builds a fresh
 * document with Bracket and Shaft components in a temporary folder, loads the add-in the way the
 * host does, then works its commands, forms and context menu and checks the text attributes left
 * on components and parts. The command registry, the ContextMenuOpening event, the licence cache
 * and the active window are all static, so the constructor resets what it can and tests run one at
 * a time. A timer closes modal dialogs and records their captions for assertions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using SpaceClaim.Api.V11;
using Xunit;
using Application = System.Windows.Forms.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SCPDMAddin
{
    public class AddInTests : IDisposable
    {
        private const string LinkFile = "GALRONEX.SCPDMAddin.SCPDMShowFormCommandCapsule";
        private const string BulkLink = "GALRONEX.SCPDMAddin.SCPDMBulkAddShowFormCommandCapsule";
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Document document;
        private readonly Component bracket, shaft;
        private readonly System.Windows.Forms.Timer messageBoxCloser = new System.Windows.Forms.Timer { Interval = 100 };
        private readonly List<string> messageBoxes = new List<string>();

        public AddInTests()
        {
            // Commands live in a static registry and Create throws on a duplicate name, so
            // commands left by an earlier test would make loading fail.
            foreach (Command command in Command.AllCommands)
                command.Delete();
            // A field-like event is stored in a private static field with the event's name;
            // setting it to null drops handlers that earlier add-in instances subscribed.
            typeof(SpaceClaim.Api.V11.Application).GetField("ContextMenuOpening", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, null);
            Directory.CreateDirectory(folder);
            document = new Document(Path.Combine(folder, "Assembly.scdoc"));
            bracket = Component.Create(document.MainPart, new Part("Bracket"));
            shaft = Component.Create(document.MainPart, new Part("Shaft"));
            Window.ActiveWindow = new Window(document);
            // closes each message box that a test brings up, and keeps its caption
            messageBoxCloser.Tick += (s, e) =>
            {
                // Forms opened with Show are not modal, so the add-in's own forms stay open for
                // the test to inspect.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    messageBoxes.Add(box.Text);
                    box.Close();
                }
            };
            messageBoxCloser.Start();
        }

        public void Dispose()
        {
            // The timer is disposed first so it records no captions while the remaining forms
            // close.
            messageBoxCloser.Dispose();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Close();
            // The recursive delete removes the document folder together with any scripts and mark
            // files a test created.
            Directory.Delete(folder, true);
        }

        // as the host loads the add-in; a licensed try sets the licence cache itself, as LicenseManager keeps it
        private SCPDMAddin Load(bool licensed)
        {
            SCPDMAddin addIn = new SCPDMAddin();
            Assert.True(addIn.Connect());
            addIn.Initialize();
            // Loading must raise no message box.
            Assert.Empty(messageBoxes);
            if (licensed)
            {
                // With FirstTime false, CheckLicense returns ValidLicense without reading any
                // licence file.
                SCPDMGlobalClass.FirstTime = false;
                SCPDMGlobalClass.ValidLicense = true;
            }
            return addIn;
        }

        private static T Open<T>(string command) where T : Form
        {
            Command.GetCommand(command).Execute();
            // This assumes the executed command opened the newest form; the cast throws if that
            // form is of another type.
            return (T)Application.OpenForms[Application.OpenForms.Count - 1];
        }

        private static ICollection<Command> ContextMenu(IDocObject selection)
        {
            Window.ActiveWindow.ActiveContext.SingleSelection = selection;
            // SingleOrDefault gives null when no handler added a group and throws if more than one
            // did.
            return SpaceClaim.Api.V11.Application.OpenContextMenu().Groups.SingleOrDefault();
        }

        private static void Link(DocObject target, string name, string url)
        {
            // Stores a link under the add-in's key prefix, inside a write block because
            // SetTextAttribute throws outside one.
            WriteBlock.ExecuteTask("test", () => target.SetTextAttribute("SCPDMContextMenuOpenURL_" + name, url));
        }

        [Fact]
        public void LoadCreatesTheCommandsThatTheRibbonNames()
        {
            SCPDMAddin addIn = Load(false);
            XNamespace ns = "http://schemas.spaceclaim.com/customui";
            XElement[] buttons = XDocument.Parse(addIn.GetCustomUI()).Descendants(ns + "button").ToArray();
            // The buttons are read in document order, so the ribbon must list Link File before
            // Bulk Link, and each command it names must already exist.
            Assert.Equal(new[] { LinkFile, BulkLink }, buttons.Select(b => (string)b.Attribute("command")));
            Assert.Equal(new[] { "Link File", "Bulk Link" }, buttons.Select(b => Command.GetCommand((string)b.Attribute("command")).Text));
            Assert.NotNull(Command.GetCommand(LinkFile).Image);
            Assert.NotNull(Command.GetCommand("GALRONEX.RibbonTab"));
            Assert.NotNull(Command.GetCommand("GALRONEX.SCPDMAddinRibbonGroup"));
        }

        [Fact]
        public void LoadKeepsTheRibbonTabThatAnotherAddInMade()
        {
            // Because Create throws on a duplicate name, this passes only if loading leaves the
            // existing tab command in place.
            Command tab = Command.Create("GALRONEX.RibbonTab");
            Load(false);
            Assert.Same(tab, Command.GetCommand("GALRONEX.RibbonTab"));
            Assert.NotNull(Command.GetCommand(LinkFile));
        }

        [Fact]
        public void WithoutAValidLicenseTheButtonsShowTheNoticeAndTheMenuIsEmpty()
        {
            Load(false);
            string licensePath = SCPDMGlobalClass.GetAddinCommonAppDataDir() + "\\license.xml";
            // This file carries no XML signature, which AssertValidLicense rejects.
            File.WriteAllText(licensePath, "<license id=\"1\" expiration=\"2099-01-01T00:00:00\"><name>Unsigned</name></license>");
            try { Assert.False(LicenseManager.CheckLicense()); }
            finally { File.Delete(licensePath); }

            // Resetting FirstTime makes the next command check again, now with the file deleted,
            // so its form opens with Link disabled.
            SCPDMGlobalClass.FirstTime = true;
            Assert.False(Open<LinkFileForm>(LinkFile).linkButton.Enabled);
            Assert.False(Open<LinkFileForm>(BulkLink).linkButton.Enabled);
            Link(bracket, "Drawing", "/tmp/drawing.pdf");
            // Even with a link stored, an unlicensed add-in must add no context-menu group.
            Assert.Null(ContextMenu(bracket));
        }

        [Fact]
        public void LinkFileLinksTheSelectedComponentOrPartUnderAName()
        {
            Load(true);
            // There are three passes: a component, the main part, then Shaft with an empty name.
            // The last must raise one error box and write nothing.
            foreach (DocObject target in new DocObject[] { bracket, document.MainPart, shaft })
            {
                Window.ActiveWindow.ActiveContext.SingleSelection = target;
                LinkFileForm form = Open<LinkFileForm>(LinkFile);
                form.nameTextBox.Text = target == shaft ? "" : "Drawing";
                form.pathTextBox.Text = "/tmp/drawing.pdf";
                form.linkButton.PerformClick();
            }
            Assert.Equal("/tmp/drawing.pdf", bracket.TextAttributes["SCPDMContextMenuOpenURL_Drawing"]);
            Assert.Equal("/tmp/drawing.pdf", document.MainPart.TextAttributes["SCPDMContextMenuOpenURL_Drawing"]);
            Assert.Empty(shaft.TextAttributes);
            Assert.Equal(new[] { "SC-PDM" }, messageBoxes);
            // The rejected Shaft form stays open while the two successful ones close, which leaves
            // exactly one LinkFileForm.
            Assert.Single(Application.OpenForms.OfType<LinkFileForm>());
        }

        [Fact]
        public void BulkLinkLinksEachPartWithTheFilesOfItsName()
        {
            Load(true);
            // Bracket2.pdf checks that a name must match in full, not only as a prefix.
            foreach (string name in new[] { "Bracket.pdf", "Bracket.step", "Bracket2.pdf" })
                File.WriteAllText(Path.Combine(folder, name), "");
            Part part = bracket.Content.Master;
            SCPDMBulkAddForm form = Open<SCPDMBulkAddForm>(BulkLink);
            // A missing folder must raise one error box and link nothing.
            form.folderTextBox.Text = Path.Combine(folder, "missing");
            form.linkButton.PerformClick();
            Assert.Equal(new[] { "SC-PDM" }, messageBoxes);
            Assert.Empty(part.TextAttributes);

            form.folderTextBox.Text = folder;
            form.linkButton.PerformClick();
            Assert.Equal(new[] { "SCPDMContextMenuOpenURL_Bracket.pdf", "SCPDMContextMenuOpenURL_Bracket.step" },
                part.TextAttributes.Keys.OrderBy(k => k));
            Assert.Equal(Path.Combine(folder, "Bracket.pdf"), part.TextAttributes["SCPDMContextMenuOpenURL_Bracket.pdf"]);
            // The links go on Bracket's part rather than on the component, and a successful run
            // closes the form.
            Assert.Empty(shaft.Content.Master.TextAttributes);
            Assert.Empty(bracket.TextAttributes);
            Assert.Empty(Application.OpenForms.OfType<SCPDMBulkAddForm>());
        }

        [Fact]
        public void ContextMenuListsTheLinksOfTheSelection()
        {
            Load(true);
            Link(bracket, "Drawing", "/tmp/drawing.pdf");
            Link(bracket.Content.Master, "Model", "/tmp/model.step");
            Link(document.MainPart, "Site", "http://localhost/");
            ICollection<Command> menu = ContextMenu(bracket);
            // For Bracket the menu starts with a microPDM entry, then lists the component's link
            // and its part's link. The main part's Site link is not included.
            Assert.Equal(new[] { "microPDM", "Drawing", "Model" }, menu.Select(c => c.Text));

            Assert.Equal(new[] { "microPDM", "Site" }, ContextMenu(document.MainPart).Select(c => c.Text));
            Assert.Empty(messageBoxes);
            // None of the menu's commands, the microPDM entry included, may be in the command
            // registry.
            Assert.Empty(menu.Intersect(Command.AllCommands));
            // With nothing selected, no group is added.
            Assert.Null(ContextMenu(null));
        }

        [Fact]
        public void OpenRunsTheLinkedFile()
        {
            Load(true);
            string script = Script("open.sh");
            Link(bracket, "Run", script);
            // Running the link must start the script, and the mark file proves that it ran.
            ContextMenu(bracket).Single(c => c.Text == "Run").Execute();
            Assert.True(Marked(script));
        }

        [Fact]
        public void OpenLooksForAMovedFileBesideTheDocument()
        {
            Load(true);
            string script = Script("moved.sh");
            Link(bracket, "Moved", "/nowhere/moved.sh");
            Link(bracket, "Gone", "/nowhere/gone.sh");
            // The stored path doesn't exist, but moved.sh lies beside the document, so running it
            // must raise one box, rewrite the link to the document folder and start the script.
            ContextMenu(bracket).Single(c => c.Text == "Moved").Execute();
            Assert.Single(messageBoxes);
            Assert.Equal(folder + "\\moved.sh", bracket.TextAttributes["SCPDMContextMenuOpenURL_Moved"]);
            Assert.True(Marked(script));

            ContextMenu(bracket).Single(c => c.Text == "Gone").Execute();
            // The first caption is the empty one from Moved. Gone exists in neither place, so it
            // adds an SC-PDM error and keeps its path.
            Assert.Equal(new[] { "", "SC-PDM" }, messageBoxes);
            Assert.Equal("/nowhere/gone.sh", bracket.TextAttributes["SCPDMContextMenuOpenURL_Gone"]);

            // A link stored on the part must be rewritten on the part, not copied onto the
            // component.
            Link(bracket.Content.Master, "Model", "/nowhere/moved.sh");
            ContextMenu(bracket).Single(c => c.Text == "Model").Execute();
            Assert.Equal(folder + "\\moved.sh", bracket.Content.Master.TextAttributes["SCPDMContextMenuOpenURL_Model"]);
            Assert.False(bracket.TextAttributes.ContainsKey("SCPDMContextMenuOpenURL_Model"));
        }

        // an executable script that leaves a mark beside itself when it runs
        private string Script(string name)
        {
            string script = Path.Combine(folder, name);
            // When run, the script touches a file named after itself plus .ran, which Marked polls
            // for.
            File.WriteAllText(script, "#!/bin/sh\ntouch \"$0.ran\"\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            return script;
        }

        private static bool Marked(string script)
        {
            // This polls up to 50 times at 100 ms intervals, about five seconds, because the
            // script may finish after Execute returns.
            for (int i = 0; i < 50 && !File.Exists(script + ".ran"); i++)
                Thread.Sleep(100);
            return File.Exists(script + ".ran");
        }
    }
}
