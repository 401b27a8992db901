/*
 * Ribbon button that opens the bulk linking form when LicenseManager.CheckLicense succeeds, and
 * otherwise opens a LinkFileForm constructed with false; it is enabled whenever a window is
 * active.
 */
using SpaceClaim.Api.V11;
using SpaceClaim.Api.V11.Extensibility;
using System.Windows.Forms;
namespace SCPDMAddin
{
    internal class SCPDMBulkAddShowFormCommandCapsule : CommandCapsule
    {
        public SCPDMBulkAddShowFormCommandCapsule()
            : base(
                "GALRONEX.SCPDMAddin.SCPDMBulkAddShowFormCommandCapsule",
                "Bulk Link",
                Properties.Resources.microPDM_linkFileBulk,
                "Link Multiple SC Docs with Files")
        { }

        protected override void OnUpdate(Command command)
        {
            command.IsEnabled = Window.ActiveWindow != null;
        }

        protected override void OnExecute(Command command, ExecutionContext context, System.Drawing.Rectangle buttonRect)
        {
            // The licence is checked at click time rather than in OnUpdate, so the button stays
            // enabled and falls back to the other form when unlicensed.
            bool isValidLicense = LicenseManager.CheckLicense();
            if (isValidLicense)
            {
                SCPDMBulkAddForm _form = new SCPDMBulkAddForm();
                _form.Show();
            }
            else
            {
                LinkFileForm _form = new LinkFileForm(false);
                _form.Show();
            }
        }

    }
}
