/*
 * Plain holder pairing a robot ID with a certificate's SHA-1 thumbprint.
 */
namespace TelsaRio.Common.Common
{
    public class CertificateData
    {
        public CertificateData()
        {
        }

        public string RobotID { get; set; }

        public string SHA1Thumbprint { get; set; }
    }
}
