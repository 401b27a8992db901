// Stand-in for the Rhino.Licensing library, which no package registry here serves: the one check the add-in
// calls, a licence file signed with the private half of the given RSA key (XML signature), not expired.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Rhino.Licensing
{
    public class LicenseValidator
    {
        private readonly string publicKey, licensePath;

        public LicenseValidator(string publicKey, string licensePath)
        {
            this.publicKey = publicKey;
            this.licensePath = licensePath;
        }

        public void AssertValidLicense()
        {
            if (!File.Exists(licensePath))
                throw new FileNotFoundException("Licence file not found.", licensePath);
            XmlDocument document = new XmlDocument { PreserveWhitespace = true };
            document.Load(licensePath);
            XmlNodeList signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
                throw new CryptographicException("The licence is not signed.");
            RSACryptoServiceProvider key = new RSACryptoServiceProvider();
            key.FromXmlString(publicKey);
            SignedXml signedXml = new SignedXml(document);
            signedXml.LoadXml((XmlElement)signatures[0]);
            if (!signedXml.CheckSignature(key))
                throw new CryptographicException("The licence signature is not valid.");
            string expiration = document.DocumentElement.GetAttribute("expiration");
            if (expiration != "" && DateTime.Parse(expiration, CultureInfo.InvariantCulture) < DateTime.Now)
                throw new InvalidOperationException("The licence has expired.");
        }
    }
}
