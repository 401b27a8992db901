/*
 * Declares a command whose text and hint are both the product name, with the page_link image and
 * no update or execute override.
 */
using SpaceClaim.Api.V11.Extensibility;
namespace SCPDMAddin
{
    internal class SCPDMContextMenuSetURLCommandCapsule : CommandCapsule
    {
        public SCPDMContextMenuSetURLCommandCapsule()
            : base(
                "GALRONEX.SCPDMAddin.SCPDMContextMenuSetURLCommandCapsule",
                SCPDMGlobalClass.GetProductName(),
                Properties.Resources.page_link,
                SCPDMGlobalClass.GetProductName())
        { }
    }
}
