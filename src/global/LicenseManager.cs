using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using DoNotSpy10.service;

namespace DoNotSpy10.@global
{
    /// <summary>
    /// Pro only when the licence file holds the licensee on its first line and, on its second, a
    /// base64 RSA signature over ProductNameLicense and the licensee that verifies with
    /// PublicRSAKeyProVersion.
    /// </summary>
    class LicenseManager
    {
        public bool LicenseIsPro { get; private set; }

        public LicenseManager(string licenseFile)
        {
            try
            {
                if (!File.Exists(licenseFile))
                {
                    return;
                }
                var lines = File.ReadAllLines(licenseFile);
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(GlobalSettings.PublicRSAKeyProVersion);
                    LicenseIsPro = rsa.VerifyData(Encoding.UTF8.GetBytes(GlobalSettings.ProductNameLicense + lines[0]), "SHA256", Convert.FromBase64String(lines[1]));
                }
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
            }
        }
    }
}
