// Stand-in for PKTB's time-stamp authority client. The authority is a server this machine does not
// have: the stand-in reads its configuration as XML, as the client would, and issues the token
// itself, over the digest of the data, at its own clock. Crypto.TstExtractTime reads the time back.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace PKTB
{
    public class TSAClient
    {
        private readonly XmlDocument configuration = new XmlDocument();

        public TSAClient(string config, InputConfigType configType)
        {
            configuration.LoadXml(config);
        }

        public string SignTst(string dataBase64, bool requestCertificate, string hashAlgorithm)
        {
            byte[] data = Convert.FromBase64String(dataBase64);
            using (HashAlgorithm hash = HashAlgorithm.Create(hashAlgorithm) ?? SHA256.Create())
            {
                var token = new XmlDocument();
                XmlElement root = token.CreateElement("TimeStampToken");
                token.AppendChild(root);
                root.AppendChild(token.CreateElement("GenTime")).InnerText = XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc);
                root.AppendChild(token.CreateElement("MessageImprint")).InnerText = Convert.ToBase64String(hash.ComputeHash(data));
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(token.OuterXml));
            }
        }
    }
}
