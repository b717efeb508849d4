/*
 * Defines the object model that the .NET XmlSerializer maps to and from XML for signing and
 * encryption metadata, with every byte array carried as base64 text. Sign describes a signature:
 * repeated signer elements plus format and algorithm attributes. Confidant groups Encrypt entries,
 * each holding certificate, key and IV bytes, and Data wraps a binary payload with signed and
 * encrypted flags.
 */
namespace GARRETRA
{
    /// <summary>
    /// Because the list is marked XmlElement, each signer is written directly under the sign
    /// element with no wrapper element.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName = "sign")]
    public class Sign
    {
        private System.Collections.Generic.List<Signer> signerField;

        private string formatField;

        private string algorithmField;

        public Sign()
        {
            // Starting with an empty list means a sign element with no signer children reads back
            // as an empty list, not null.
            Signer = new System.Collections.Generic.List<Signer>();
            // The serializer runs this constructor before reading attributes, so this URN stays in
            // place only when the algorithm attribute is absent.
            Algorithm = "urn:acrypto:names:itef:bytetransform:algorithm:sha256";
        }

        [System.Xml.Serialization.XmlElement(ElementName = "signer")]
        public System.Collections.Generic.List<Signer> Signer
        {
            get
            {
                return this.signerField;
            }
            set
            {
                this.signerField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "format")]
        public string Format
        {
            get
            {
                return this.formatField;
            }
            set
            {
                this.formatField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "algorithm")]
        public string Algorithm
        {
            get
            {
                return this.algorithmField;
            }
            set
            {
                this.algorithmField = value;
            }
        }
    }

    /// <summary>
    /// None of these arrays is initialised, so a missing element reads back as null, and a null
    /// array is left out when writing.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName = "encrypt")]
    public class Encrypt
    {
        private byte[] CertificateField;
        private byte[] KeyField;
        private byte[] IvField;

        [System.Xml.Serialization.XmlElement(ElementName = "certificate")]
        public byte[] Certificate { get => CertificateField; set => CertificateField = value; }

        [System.Xml.Serialization.XmlElement(ElementName = "key")]
        public byte[] Key { get => KeyField; set => KeyField = value; }

        [System.Xml.Serialization.XmlElement(ElementName = "iv")]
        public byte[] InitializationVector { get => IvField; set => IvField = value; }
    }

    [System.Xml.Serialization.XmlRoot(ElementName = "confidant")]
    public class Confidant
    {
        private System.Collections.Generic.List<Encrypt> EncryptField;

        public Confidant()
        {
            Encrypt = new System.Collections.Generic.List<Encrypt>();
        }

        /// <summary>
        /// Each Encrypt is written as a repeated encrypt element directly under confidant.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "encrypt")]
        public System.Collections.Generic.List<Encrypt> Encrypt { get => EncryptField; set => EncryptField = value; }
    }
    [System.Xml.Serialization.XmlRoot(ElementName = "data")]
    public class Data
    {
        private bool signedField;

        private bool encryptedField;

        private byte[] BinaryDataField;


        /// <summary>
        /// Missing signed or encrypted attributes therefore read as false.
        /// </summary>
        public Data()
        {
            Signed = Encrypted = false;
        }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "signed")]
        public bool Signed
        {
            get
            {
                return this.signedField;
            }
            set
            {
                this.signedField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "encrypted")]
        public bool Encrypted
        {
            get
            {
                return this.encryptedField;
            }
            set
            {
                this.encryptedField = value;
            }
        }

        /// <summary>
        /// The payload becomes the base64 text content of the data element itself, next to its two
        /// attributes.
        /// </summary>
        [System.Xml.Serialization.XmlText()]
        public byte[] BinaryData
        {
            get
            {
                return this.BinaryDataField;
            }
            set
            {
                this.BinaryDataField = value;
            }
        }
    }
}
