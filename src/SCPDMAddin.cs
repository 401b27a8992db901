/*
 * Registers the add-in's ribbon commands and hooks the context menu. Initialize creates the ribbon
 * tab only when no command of that name exists yet, then creates the ribbon group and the two
 * form-opening buttons, and subscribes to the application's context-menu event. Each menu opening
 * is passed to ContextMenuHandler only when LicenseManager.CheckLicense succeeds. GetCustomUI
 * supplies the ribbon layout from an embedded resource.
 */
using System;
using System.Linq;
using SpaceClaim.Api.V11;
using SpaceClaim.Api.V11.Extensibility;
using System.Windows.Forms;
using Microsoft.Win32;
using Rhino.Licensing;
namespace SCPDMAddin
{
    public class SCPDMAddin : AddIn, IExtensibility, ICommandExtensibility, IRibbonExtensibility
    {
        private CommandCapsule scAddinsRibbonTab;
        private CommandCapsule scPDMAddinRibbonGroup;

        private SCPDMShowFormCommandCapsule sCPDMShowFormCommandCapsule;
        private SCPDMBulkAddShowFormCommandCapsule sCPDMBulkAddShowFormCommandCapsule;

        public bool Connect()
        {
            return true;
        }

        public void Disconnect()
        { }

        public void Initialize()
        {
            try
            {
                SCPDMGlobalClass.FirstTime = true;
                //create Ribbon
                Command _galronexRibbonTab = Command.GetCommand("GALRONEX.RibbonTab");
                // The tab is created only if GetCommand finds no command by that name, so an
                // existing one is reused rather than created again.
                if (_galronexRibbonTab == null)
                {
                    this.scAddinsRibbonTab = new CommandCapsule("GALRONEX.RibbonTab", "GALRONEX");
                    this.scAddinsRibbonTab.Initialize();
                }
                this.scPDMAddinRibbonGroup = new CommandCapsule("GALRONEX.SCPDMAddinRibbonGroup", "microPDM");
                this.scPDMAddinRibbonGroup.Initialize();

                //create buttons
                this.sCPDMShowFormCommandCapsule = new SCPDMShowFormCommandCapsule();
                this.sCPDMShowFormCommandCapsule.Initialize();
                this.sCPDMBulkAddShowFormCommandCapsule = new SCPDMBulkAddShowFormCommandCapsule();
                this.sCPDMBulkAddShowFormCommandCapsule.Initialize();

                // Subscribed last, so the handler is attached only if all the command setup above
                // finished without throwing.
                SpaceClaim.Api.V11.Application.ContextMenuOpening += Application_ContextMenuOpening; //context menu event
            }
            catch (Exception _e)
            {
                MessageBox.Show(_e.ToString());
            }
        }

        private void Application_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The licence is checked on every opening, so the extra menu entries stop appearing as
            // soon as the check fails.
            if (LicenseManager.CheckLicense())
                ContextMenuHandler.FireEvent(sender, e);
        }

        public string GetCustomUI() //make RibbonTab
        {
            //from Resource
            return Properties.Resources.Ribbon;
        }
    }
}
