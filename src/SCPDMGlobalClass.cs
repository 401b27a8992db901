/*
 * Holds static state and helpers shared across the add-in: the first-use flag, the label capsule
 * that ContextMenuHandler replaces on each menu build, and a licence flag. It also provides the
 * public key XML, the product name, a version string and the add-in's data folder.
 */
using System;
using System.Windows.Forms;
using SpaceClaim.Api.V11;
using SpaceClaim.Api.V11.Extensibility;
using System.IO;
using Rhino.Licensing;
using Microsoft.Win32;
using System.Security.Principal;
namespace SCPDMAddin
{
    internal class SCPDMGlobalClass
    {
        private static bool firstTime; //this is needed during Load
        internal static bool FirstTime
        {
            set { firstTime = value; }
            get { return firstTime; }
        }
        /// <summary>
        /// Overwritten by ContextMenuHandler each time the menu is built, so it holds only the most
        /// recent label capsule.
        /// </summary>
        private static SCPDMContextMenuSetURLCommandCapsule goToContextMenuCommandCapsule;
        internal static SCPDMContextMenuSetURLCommandCapsule GoToContextMenuCommandCapsule
        {
            set { goToContextMenuCommandCapsule = value; }
            get { return goToContextMenuCommandCapsule; }
        }
        private static bool validLicense;
        internal static bool ValidLicense
        {
            set { validLicense = value; }
            get { return validLicense; }
        }

        internal static string GetPublicKey()
        {
            // Returned as an RSAKeyValue XML string that carries only the modulus and exponent of
            // a public key.
            string _publicKey = "<RSAKeyValue><Modulus>ta8vunD1NjYsuN2KGcjp0F45egfI3ZTCa4VmmmRAd7UIq9VEGSUdRoRorj1EFmAzdSuWOKYteg+dSxtzEWLu8qqCt2NvrBSZTTm7rx3Z84BKuo5K98SPGVnPTaQh36JuqmKGLly8Vizv669DjusgKZM4jB1fF6z0AMucoUeqyGU=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            return _publicKey;
        }

        internal static string GetAddinCommonAppDataDir()
        {
            string _dir;
            string _commonAppDataDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Builds CommonApplicationData\SpaceClaim\Addins\ plus the product name and creates
            // the folder when missing, so callers can write into it without checking first.
            _dir = _commonAppDataDir + "\\SpaceClaim\\Addins\\" + SCPDMGlobalClass.GetProductName();
            if (!Directory.Exists(_dir))
            {
                Directory.CreateDirectory(_dir);
            }
            return _dir;
        }
        
        internal static string GetProductName()
        {
            return ("microPDM");
        }
        
        internal static string GetVersion()
        {
            return ("1.0 (20130816)");
        }
    }
}
