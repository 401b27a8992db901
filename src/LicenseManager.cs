/*
 * Validates license.xml from the add-in's common data folder against the public key on the first
 * call only, caches the outcome in SCPDMGlobalClass, and afterwards returns that cached flag.
 */
using System;
using Rhino.Licensing;
namespace SCPDMAddin
{
    internal class LicenseManager
    {
        internal static bool CheckLicense()
        {
            if (SCPDMGlobalClass.FirstTime)
            {
                try
                {
                    string _licensePath = SCPDMGlobalClass.GetAddinCommonAppDataDir() + "\\license.xml";
                    LicenseValidator _validator = new LicenseValidator(SCPDMGlobalClass.GetPublicKey(), _licensePath);
                    _validator.AssertValidLicense();
                    SCPDMGlobalClass.ValidLicense = true;
                }
                catch (Exception)
                {
                    SCPDMGlobalClass.ValidLicense = false;
                }
                // This is cleared after a failed check too, so a licence added later is not
                // noticed until FirstTime is set back to true.
                SCPDMGlobalClass.FirstTime = false;
            }
            return SCPDMGlobalClass.ValidLicense;
        }
    }
}
