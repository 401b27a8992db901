/*
 * Builds the right-click menu entries that open linked files or URLs stored as text attributes on
 * the selected component or part. FireEvent runs on each menu opening and first deletes every
 * command whose name contains SCPDMContextMenu. It then refills the shared static
 * listOfGoToCommands with a label command at the top, followed by one command per matching
 * attribute, and adds that list to the menu as one group. Any exception while building is shown in
 * a message box instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpaceClaim.Api.V11;
using System.Windows.Forms;
namespace SCPDMAddin
{
    internal class ContextMenuHandler
    {
        /// <summary>
        /// Shared between FireEvent and the AddGoToContextMenuItems overloads, which append to it,
        /// so it must be assigned before they run; on each rebuild it is replaced with a new list
        /// rather than cleared.
        /// </summary>
        private static List<Command> listOfGoToCommands;

        internal static void FireEvent(object sender, ContextMenuEventArgs e)
        {
            //if on a Component
            Component _component = Window.ActiveWindow.ActiveContext.SingleSelection as Component;

            // When the selection is not itself a Component, its Master is tried, so a selected
            // item whose master is a Component still gets the entries.
            if (_component == null && Window.ActiveWindow.ActiveContext.SingleSelection != null)
                _component = Window.ActiveWindow.ActiveContext.SingleSelection.Master as Component;

            if (_component != null)
            {
                try
                {
                    // Commands are named after attribute keys, so the ones from the previous
                    // opening are deleted before commands with the same names are created again.
                    RemoveGoToContextMenuItems();
                    listOfGoToCommands = new List<Command>(); //the list we use to add to the context menu
                    //make a dummy on the top just to signify the part component is selected
                    SCPDMGlobalClass.GoToContextMenuCommandCapsule = new SCPDMContextMenuSetURLCommandCapsule();
                    SCPDMGlobalClass.GoToContextMenuCommandCapsule.Initialize();
                    Command _command = SCPDMGlobalClass.GoToContextMenuCommandCapsule.Command;
                    listOfGoToCommands.Add(_command); //specifically the dummy label
                    AddGoToContextMenuItems(_component);
                    e.ContextMenu.AddGroup(listOfGoToCommands);
                }
                catch (Exception _e)
                {
                    MessageBox.Show(_e.ToString());
                }
            }

            //if on Part
            Part _mainPart = Window.ActiveWindow.ActiveContext.SingleSelection as Part;

            // Checked separately from the Component case above; both blocks repeat the same build
            // steps, each starting from a fresh list.
            if (_mainPart != null)
            {
                try
                {
                    RemoveGoToContextMenuItems();
                    listOfGoToCommands = new List<Command>(); //the list we use to add to the context menu
                    //make a dummy on the top just to signify the part component is selected
                    SCPDMGlobalClass.GoToContextMenuCommandCapsule = new SCPDMContextMenuSetURLCommandCapsule();
                    SCPDMGlobalClass.GoToContextMenuCommandCapsule.Initialize();
                    Command _command = SCPDMGlobalClass.GoToContextMenuCommandCapsule.Command;
                    listOfGoToCommands.Add(_command); //specifically the dummy label
                    AddGoToContextMenuItems(_mainPart);
                    e.ContextMenu.AddGroup(listOfGoToCommands);
                }
                catch (Exception _e)
                {
                    MessageBox.Show(_e.ToString());
                }
            }
        }

        private static void AddGoToContextMenuItems(Component _component) //for Component
        {
            // Only keys containing SCPDMContextMenuOpenURL become entries. Substring(24) drops the
            // 24-character prefix SCPDMContextMenuOpenURL_, so key SCPDMContextMenuOpenURL_Drawing
            // with value C:\docs\a.pdf gives a command labelled Drawing that opens C:\docs\a.pdf.
            foreach (var kvp in _component.TextAttributes)
            {
                if (kvp.Key.Contains("SCPDMContextMenuOpenURL"))
                {
                    string _name = kvp.Key;
                    string _text = _name.Substring(24);
                    string _url = kvp.Value;
                    SCPDMContextMenuOpenURLCommandCapsule _commandCapsule =
                        new SCPDMContextMenuOpenURLCommandCapsule(_name, _text, _url, _component);
                    _commandCapsule.Initialize();
                    listOfGoToCommands.Add(_commandCapsule.Command);
                }
            }
            // Attributes on the component's master are listed as well, with the command bound to
            // that master, so a path update on execute is written to the master rather than to
            // this component.
            foreach (var kvp in _component.Content.Master.TextAttributes)
            {
                if (kvp.Key.Contains("SCPDMContextMenuOpenURL"))
                {
                    string _name = kvp.Key;
                    string _text = _name.Substring(24);
                    string _url = kvp.Value;
                    SCPDMContextMenuOpenURLCommandCapsule _commandCapsule =
                        new SCPDMContextMenuOpenURLCommandCapsule(_name, _text, _url, _component.Content.Master);
                    _commandCapsule.Initialize();
                    listOfGoToCommands.Add(_commandCapsule.Command);
                }
            }
        }

        private static void AddGoToContextMenuItems(Part _mainPart) //for Part
        {
            // Uses the same key filter and label extraction as the Component overload, but reads
            // only the part's own attributes.
            foreach (var kvp in _mainPart.TextAttributes)
            {
                if (kvp.Key.Contains("SCPDMContextMenuOpenURL"))
                {
                    string _name = kvp.Key;
                    string _text = _name.Substring(24);
                    string _url = kvp.Value;
                    SCPDMContextMenuOpenURLCommandCapsule _commandCapsule =
                        new SCPDMContextMenuOpenURLCommandCapsule(_name, _text, _url, _mainPart);
                    _commandCapsule.Initialize();
                    listOfGoToCommands.Add(_commandCapsule.Command);
                }
            }
        }

        private static void RemoveGoToContextMenuItems()
        {
            List<Command> _tempListOfCommands = new List<Command>();
            // Matches are collected first and deleted afterwards, so no command is deleted while
            // Command.AllCommands is being enumerated.
            foreach (Command _command in Command.AllCommands)
            { if (_command.Name.Contains("SCPDMContextMenu")) _tempListOfCommands.Add(_command); }
            while (_tempListOfCommands.Count > 0)
            {
                Command _command = _tempListOfCommands[0];
                _command.Delete();
                _tempListOfCommands.RemoveAt(0);
            }
        }
    }
}
