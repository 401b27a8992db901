/*
 * A ribbon command that is enabled only while a window is active and opens the Link File form,
 * passing it the licence check's result.
 */
using SpaceClaim.Api.V11;
using SpaceClaim.Api.V11.Extensibility;
namespace SCPDMAddin
{
    internal class SCPDMShowFormCommandCapsule : CommandCapsule
    {
        public SCPDMShowFormCommandCapsule()
            : base(
                "GALRONEX.SCPDMAddin.SCPDMShowFormCommandCapsule",
                "Link File",
                Properties.Resources.microPDM_linkFile,
                "Link SC Doc with a File or URL")
        { }

        protected override void OnUpdate(Command command)
        {
            command.IsEnabled = Window.ActiveWindow != null;
        }

        protected override void OnExecute(Command command, ExecutionContext context, System.Drawing.Rectangle buttonRect)
        {
            // Show is modeless, so several of these forms can be open at once, and each one reads
            // the selection only when Link is clicked.
            LinkFileForm _form = new LinkFileForm(LicenseManager.CheckLicense());
            _form.Show();
        }
    }
}
