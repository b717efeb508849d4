/*
 * Reads and writes an XML container whose root attribute holds a SHA1 signature over the rest of
 * the serialized document, made with a certificate loaded from the resources. It also checks the
 * signatures stored inside the container. Write and Read both sign or verify the same serialized
 * text, taken with the Signature attribute cleared and the default namespaces removed, so the two
 * must stay in step. Signer checks run on a BackgroundWorker that reports each signer and then an
 * overall status through callbacks. The static CertificateValidation checks key usage, OCSP with a
 * CRL fallback, the chain and expiry, stopping at the first failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using PKTB;
using System.ComponentModel;
using r = GARRETRA.Properties.Resources;
using System.Security.Cryptography.X509Certificates;

namespace GARRETRA
{
    /// <summary>
    /// XmlSerializer maps the public properties below to attributes and elements, so renaming an
    /// ElementName or AttributeName changes the file layout and the signed bytes.
    /// </summary>
    [XmlRoot(ElementName = "EncryptedSignedFormat")]
    public class EncryptedSignedFormat
    {
        /// <summary>
        /// Password used to open the resource certificate in both Write and Read; it is set only in
        /// the constructor.
        /// </summary>
        private string password;
        /// <summary>
        /// The current verification worker; SignVerifyAsync replaces it, and workerDoWork compares
        /// against it to know whether it is still current.
        /// </summary>
        private BackgroundWorker m_worker;
        /// <summary>
        /// True from just before RunWorkerAsync until the current worker's DoWork exits;
        /// SignVerifyCancelAsync polls it.
        /// </summary>
        private bool m_workerRunning;

        public EncryptedSignedFormat()
        {

            password = "Welcome1";
            this.Sign = new Sign();
            this.Data = new Data();
            this.Confidant = new Confidant();

            //현재 버전의 EncFile Format 버전은 5.6입니다.
            this.Version = "5.6";
        }
        /// <summary>
        /// Clean only replaces the managed members with fresh objects and resets Version; it
        /// releases nothing itself.
        /// </summary>
        ~EncryptedSignedFormat()
        {
            this.Clean();
        }

        [XmlAttribute(AttributeName = "version")]
        public string Version { get; set; }

        /// <summary>
        /// A byte array attribute is written as base64; while it is null it is left out, which is
        /// what lets Write and Read digest the document without it.
        /// </summary>
        [XmlAttribute(AttributeName = "s")]
        public byte[] Signature { get; set; }

        [XmlElement(ElementName = "fileformat")]
        public string FileFormat { get; set; }

        [XmlElement(ElementName = "filename")]
        public string FileName { get; set; }

        [XmlElement(ElementName = "sign")]
        public Sign Sign { get; set; }

        [XmlElement(ElementName = "confidant")]
        public Confidant Confidant { get; set; }

        [XmlElement(ElementName = "data")]
        public Data Data { get; set; }


        /// <summary>
        /// Returns 0 on success and 1 on any exception, which may leave a partly written file, and
        /// Signature may then stay null.
        /// </summary>
        public int Write(string fileName)
        {
            try
            {
                // Signature must be null before the first serialization so the digest covers the
                // document without the "s" attribute; Read rebuilds the same text the same way.
                Signature = null;
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace drops the default xsi/xsd
                // declarations, keeping the text that Write digests equal to the text Read
                // rebuilds.
                ns.Add("", "");

                XmlSerializer ser = new XmlSerializer(typeof(EncryptedSignedFormat));

                StringWriter strWrite = new StringWriter();

                ser.Serialize(strWrite, this, ns);

                Byte[] digstData = (new UTF8Encoding()).GetBytes(strWrite.GetStringBuilder().ToString());

                strWrite.Close();
                strWrite.Dispose();

                TextWriter w;

                Crypto pktbCrypto = new Crypto();

                Byte[] hash = pktbCrypto.GetDigest(digstData, HashAlg.SHA1);

                X509Certificate2 cert = new X509Certificate2(r.GetSecondBinary(), password);

                // The second serialization below now includes this signature, so the file holds
                // the signed content plus the "s" attribute.
                Signature = pktbCrypto.Sign(hash, cert, HashAlg.SHA1);

                w = new StreamWriter(fileName);

                ser.Serialize(w, this, ns);
                w.Close();
                w.Dispose();
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }


        }
        /// <summary>
        /// Returns 0 when the signature checks out, 1 on any exception (missing file, bad XML,
        /// certificate or crypto error) and 2 when verification fails; this object is changed only
        /// on 0, and its own Signature is never copied over.
        /// </summary>
        public int Read(string fileName)
        {
            try
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add("", "");


                EncryptedSignedFormat readed = new EncryptedSignedFormat();
                XmlSerializer ser = new XmlSerializer(typeof(EncryptedSignedFormat));

                StreamReader reader = new StreamReader(fileName);
                readed = (EncryptedSignedFormat)ser.Deserialize(reader);
                reader.Close();
                reader.Dispose();


                // The stored signature is kept aside and then cleared so the re-serialized text
                // matches what Write digested before adding the attribute.
                Byte[] sign = readed.Signature;

                readed.Signature = null;

                StringWriter writer = new StringWriter();

                // Verification depends on the deserialize and serialize round trip giving the same
                // text; any field the serializer drops or reformats changes the hash.
                ser.Serialize(writer, readed, ns);

                Byte[] digstData = (new UTF8Encoding()).GetBytes(writer.GetStringBuilder().ToString());
                writer.Close();
                writer.Dispose();

                Crypto pktbCrypto = new Crypto();

                Byte[] hash = pktbCrypto.GetDigest(digstData, HashAlg.SHA1);

                X509Certificate2 cert = new X509Certificate2(r.GetSecondBinary(), password);

                if (!pktbCrypto.Verify(hash, cert, sign, HashAlg.SHA1))
                    return 2;

                this.Confidant = readed.Confidant;
                this.Data = readed.Data;
                this.FileFormat = readed.FileFormat;
                this.FileName = readed.FileName;
                this.Sign = readed.Sign;
                this.Version = readed.Version;

                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// True only when the data is both signed and encrypted and the sign format starts with
        /// "pdf".
        /// </summary>
        public bool SignBeforeEncrypt()
        {
            if (this.Data.Signed && this.Data.Encrypted && this.Sign.Format.Substring(0, 3) == "pdf")
                return true;
            return false;
        }

        /// <summary>
        /// Only an exact "pdf" format gives FileType.pdf; every other value, null included, gives
        /// etc.
        /// </summary>
        public FileType GetFileType()
        {
            if (this.FileFormat == "pdf")
                return FileType.pdf;
            return FileType.etc;
        }

        /// <summary>
        /// Signature is not reset here, so a value set by Write or carried from earlier stays on
        /// the object.
        /// </summary>
        public void Clean()
        {
            this.Confidant = null;
            this.Data = null;
            FileFormat = "";
            FileName = "";
            this.Sign = null;
            this.Sign = new Sign();
            this.Data = new Data();
            this.Confidant = new Confidant();

            //현재 버전의 EncFile Format 버전은 5.6입니다.
            this.Version = "5.6";
        }

        /// <summary>
        /// Takes the text after the last "sha": "pkcs7-sha256" has "sha" at index 6, so the tail
        /// from 9 is "256" and SHA256 follows. Without "sha" the index is -1 and the tail starts at
        /// 2, e.g. "pkcs7-rsa" gives "cs7-rsa", and the default SHA256 is used.
        /// </summary>
        private HashAlg ConvertStringToHashAlg(string algString)
        {
            algString = algString.ToLower();
            switch (algString.Substring(algString.LastIndexOf("sha") + 3))
            {
                case "1":
                    return HashAlg.SHA1;
                    
                case "256":
                    return HashAlg.SHA256;
                case "384":
                    return HashAlg.SHA384;
                case "512":
                    return HashAlg.SHA512;
                default:
                    return HashAlg.SHA256;

            }
        }

        /// <summary>
        /// Writes "pkcs7-" plus the lower-cased enum name, e.g. SHA384 becomes "pkcs7-sha384",
        /// which ConvertStringToHashAlg maps back to SHA384.
        /// </summary>
        public void SetHashAlgorithm(HashAlg hashAlg)
        {
            if(this.Sign != null)
                this.Sign.Algorithm = "pkcs7-" + hashAlg.ToString().ToLower();
        }

        public void SetHashAlgorithm(string hashAlg)
        {
            hashAlg = hashAlg.ToLower().Replace("PKTB.HashAlg.","");
            if (this.Sign != null)
                this.Sign.Algorithm = "pkcs7-" + hashAlg;
        }

        /// <summary>
        /// With no Sign object the result falls back to SHA256, the same as an unknown algorithm
        /// string.
        /// </summary>
        public HashAlg GetHashAlgorithm()
        {
            if (this.Sign != null)
                return this.ConvertStringToHashAlg(this.Sign.Algorithm);
            else
                return HashAlg.SHA256;
        }

        /// <summary>
        /// PDF content carries its own embedded signatures, so those are read from the data; every
        /// other format uses the signer list stored in the sign element.
        /// </summary>
        public List<SignInfo> GetSignerList()
        {
            if (this.GetFileType() == FileType.pdf)
                return this.PDFGetSignerList();
            else
                return this.ETCGetSignerList();

        }

        private List<SignInfo> PDFGetSignerList()
        {
            List<SignInfo> signInfos = new List<SignInfo>();

            // Any exception ends the loop and the signers collected so far are returned, so an
            // empty list can mean either no signers or a failure.
            try
            {
                Crypto crypto = new Crypto();

                SignerInfo[] signers = crypto.PDFExtractSignerInfo(this.Data.BinaryData);

                for (int i = 0; i < signers.Length; i++)
                {
                    var info = new SignInfo();
                    info.cert = signers[i].SigningCertificate;
                    // Dates use the same "yyyy-MM-dd HH:mm:ss" text in both signer lists.
                    info.date = signers[i].SignDate.ToString("yyyy-MM-dd HH:mm:ss");
                    signInfos.Add(info);
                }
            }
            catch
            {
                
            }

            return signInfos;
        }

        private List<SignInfo> ETCGetSignerList()
        {
            List<SignInfo> signInfos = new List<SignInfo>();

            try
            {
                for (int i = 0; i < this.Sign.Signer.Count; i++)
                {
                    var info = new SignInfo();
                    info.cert = new X509Certificate2(this.Sign.Signer[i].Certificate);
                    // The stored date text is parsed with Convert.ToDateTime under the current
                    // culture and then reformatted.
                    info.date = Convert.ToDateTime(this.Sign.Signer[i].date).ToString("yyyy-MM-dd HH:mm:ss");
                    signInfos.Add(info);
                }
            }
            catch
            {

            }

            return signInfos;
        }

        public bool IsSignVerityWorkerRunning { get { return m_workerRunning; } }

        /// <summary>
        /// A running worker is cancelled first, which can block this call for about a second, and
        /// its handlers are dropped before a new worker starts.
        /// </summary>
        public void SignVerifyAsync(Action<ValidationStatus> VerifyCompleted, Action<int, bool, CertificateValidationForSignResult> SignVerified)
        {
            if(this.m_worker != null)
            {
                SignVerifyCancelAsync();
                // Removing an event's whole invocation list from itself leaves it null, so both
                // events lose the callbacks from the earlier call.
                this.WorkerVerifyCompleted -= this.WorkerVerifyCompleted;
                this.SignerVerified -= this.SignerVerified;
                this.m_worker.Dispose();
                this.m_worker = null;
            }
            

            this.m_worker = new BackgroundWorker();
            this.m_worker.DoWork += workerDoWork;

            this.m_worker.WorkerSupportsCancellation = true;

            // A null callback clears the event instead of keeping an older handler.
            if (VerifyCompleted != null)
                this.WorkerVerifyCompleted += VerifyCompleted;
            else
                this.WorkerVerifyCompleted = null;
            if (SignVerified != null)
                this.SignerVerified += SignVerified;
            else
                this.SignerVerified = null;


            // The flag is set before the worker starts so IsSignVerityWorkerRunning is already
            // true when this method returns.
            this.m_workerRunning = true;
            // The callbacks are passed as a snapshot array; DoWork reads them from its argument,
            // so later changes to the events do not reach a run already under way.
            this.m_worker.RunWorkerAsync(new Delegate[] { this.WorkerVerifyCompleted, this.SignerVerified });
        }

        /// <summary>
        /// Requests cancellation and then polls every 50 ms up to 20 times, about one second in
        /// all; it returns after that even if the worker is still running.
        /// </summary>
        public void SignVerifyCancelAsync()
        {
            if (this.m_worker != null && this.m_workerRunning)
            {
                this.m_worker.CancelAsync();
                int i = 0;
                while (this.m_workerRunning && (i += 1) <= 20)
                {
                    System.Threading.Thread.Sleep(50);
                }
            }
        }

        private event Action<int, bool, CertificateValidationForSignResult> SignerVerified;
        private event Action<ValidationStatus> WorkerVerifyCompleted;

        private void workerDoWork(object sender, DoWorkEventArgs e)
        {
            // A worker that a new call replaced keeps its own cancel flag and handlers.
            BackgroundWorker worker = (BackgroundWorker)sender;
            // Index 0 holds the completion callback and index 1 the per-signer callback, matching
            // the order of the array built in SignVerifyAsync.
            var workerVerifyCompleted = (Action<ValidationStatus>)((Delegate[])e.Argument)[0];
            var signerVerified = (Action<int, bool, CertificateValidationForSignResult>)((Delegate[])e.Argument)[1];
            try
            {
                Crypto crypto = new Crypto();

                List<VAClient.KeyUsage> keyUsage = new List<VAClient.KeyUsage>();
                keyUsage.Add(VAClient.KeyUsage.DigitalSignature);
                keyUsage.Add(VAClient.KeyUsage.NonRepudiation);
                // The overall status only moves toward worse: Good may become Untrust, and either
                // may become Fail, which then stays.
                ValidationStatus allStatus = ValidationStatus.Good;

                CertificateValidationForSignResult certValidation = default(CertificateValidationForSignResult);
                certValidation.status = ValidationStatus.Fail;

                // Cancellation is checked once per signer, so a signer already being verified is
                // finished before the loop stops.
                for (int i = 0; i < this.Sign.Signer.Count && !worker.CancellationPending; i++)
                {
                    Boolean result = false;
                    X509Certificate2 certificate = new X509Certificate2(this.Sign.Signer[i].Certificate);

                    certValidation = this.SignerCertificateValidationAndSignVerify(certificate, keyUsage, Convert.ToDateTime(this.Sign.Signer[i].date));

                    // A signer whose certificate check ends in Fail is not verified, so result
                    // stays false and the overall status becomes Fail.
                    if (certValidation.status != ValidationStatus.Fail)
                    {
                        // Unencrypted PDF data is checked as a whole through its own embedded
                        // signatures, so every signer gets the same result; other data is checked
                        // against each signer's stored detached signature.
                        if (this.GetFileType() == FileType.pdf && !this.Data.Encrypted)
                            result = crypto.PDFVerify(Data.BinaryData);
                        else
                            result = crypto.Verify(this.Data.BinaryData, certificate, this.Sign.Signer[i].Sign, this.ConvertStringToHashAlg(this.Sign.Algorithm));
                    }

                    // Example: signer 0 Untrust with a good signature gives Untrust; a later
                    // signer whose verification fails gives Fail, and no later signer can raise it
                    // again.
                    if (certValidation.status == ValidationStatus.Untrust && allStatus == ValidationStatus.Good)
                        allStatus = ValidationStatus.Untrust;
                    if (!result && allStatus != ValidationStatus.Fail)
                        allStatus = ValidationStatus.Fail;

                    // Callbacks run on the BackgroundWorker's thread pool thread, not on the
                    // caller's thread.
                    if (signerVerified != null)
                        signerVerified(i, result, certValidation);
                }
                // With no catch here, an exception leaves the loop without the completion callback
                // being called; a cancelled run also skips it.
                if (workerVerifyCompleted != null && !worker.CancellationPending)
                    workerVerifyCompleted(allStatus);
            }
            finally
            {
                // A worker that has been replaced must not clear the running flag that now belongs
                // to the newer worker.
                if (worker == this.m_worker)
                    this.m_workerRunning = false;
            }
        }

        /// <summary>
        /// Checks key usage (only when a list is given), then OCSP, then the chain, then expiry
        /// against network time, and returns at the first failure; a result that reaches the end
        /// still says Good.
        /// </summary>
        public static CertificateValidationResult CertificateValidation(X509Certificate2 cert, List<VAClient.KeyUsage> keyUsage)
        {
            CertificateValidationResult result = new CertificateValidationResult();
            result.Status = CertificateValidationResult.CertificateStatus.Good;
            result.StatusText = "";

            VAClient va = new VAClient();
            try
            {
                if(keyUsage != null)
                {
                    if (!va.ValidateCertificateByKeyUsage(cert, keyUsage, null))
                    {
                        result.Status = CertificateValidationResult.CertificateStatus.UsageNotMatched;
                        result.StatusText = "인증서의 용도가 서명용이 아닌 다른용도 입니다.";
                        return result;
                    }
                }
                

                List<X509Certificate2> certificates = new List<X509Certificate2>();
                certificates.Add(cert);
                X509Chain chain;

                try
                {
                    // Only the first OCSP response is read, matching the one certificate in the
                    // list.
                    result.ValidationCheck.ValidationCheckResult = VAClient.CertificateStatus.Good;
                    List<PKTB.Classes.OCSPResponseStatus> ocsps = va.ValidateCertificateByOCSP(certificates, "");
                    result.ValidationCheck.ValidationCheckResult = ocsps[0].CertificateStatus;

                    if (result.ValidationCheck.ValidationCheckResult != VAClient.CertificateStatus.Good)
                    {
                        result.Status = CertificateValidationResult.CertificateStatus.OCSPCheckFailed;

                        if (result.ValidationCheck.ValidationCheckResult == VAClient.CertificateStatus.Revoked)
                        {
                            result.StatusText = "폐지된 인증서 입니다.";
                            result.ValidationCheck.RevokedDate = ocsps[0].RevocationTime;
                        }
                        else
                        {
                            result.StatusText = "인증서 유효성 검사를 실패 하였습니다.";
                        }

                        return result;
                    }
                }
                catch (Exception e)
                {
                    // The OCSP error is classified by matching text in its message, so a change to
                    // those messages changes which branch is taken.
                    if (e.Message.Contains("Untrusted root") || e.Message.Contains("Chain validation error"))
                    {
                        result.Status = CertificateValidationResult.CertificateStatus.ChainValidationError;
                        result.StatusText = "인증서 유효성 검사를 실패 하였습니다.";
                        return result;
                    }
                    else if (e.Message.Contains("CRL listed") || e.Message.Contains("cA boolean is false") || e.Message.Contains("The requested DN was not found") || e.Message.Contains("Missmatch key identifier") || e.Message.Contains("No CA RDN found") || e.Message.Contains("Invalid time range"))
                    {
                        // crl사용하는 cert일 경우 ocsp에서 invalid가 떨어지면 crl체크를 진행합니다.
                        try
                        {
                            // When the CRL reports the certificate as valid, no status is set and
                            // the checks go on to the chain.
                            List<PKTB.Classes.CRLRevocationStatus> status = va.ValidateCertificateByCRL(certificates, "");
                            if (!status[0].IsValid)
                            {
                                result.Status = CertificateValidationResult.CertificateStatus.CRLCheckFailed;
                                result.ValidationCheck.ValidationCheckResult = VAClient.CertificateStatus.Revoked;
                                result.ValidationCheck.RevokedDate = status[0].RevocationTime;

                                result.StatusText = "폐지된 인증서 입니다.";
                                return result;
                            }
                        }
                        catch (Exception)
                        {
                            result.Status = CertificateValidationResult.CertificateStatus.Exception;
                            result.StatusText = "인증서 유효성 검사를 실패 하였습니다.(CRL)";
                            return result;
                        }
                    }
                    else
                    {
                        // With no return here the chain and expiry checks still run; if they pass,
                        // the result keeps OCSPCheckFailed.
                        result.Status = CertificateValidationResult.CertificateStatus.OCSPCheckFailed;
                        result.StatusText = "OCSP체크를 진행할 수 없습니다.";
                    }
                }

                chain = new X509Chain();
                try
                {
                    // A failed build is still accepted when every chain status is only
                    // NotTimeValid, OfflineRevocation or RevocationStatusUnknown; expiry is judged
                    // below against network time instead.
                    bool chainResult = chain.Build(cert);
                    if (chainResult == false)
                    {
                        chainResult = true;
                        foreach (X509ChainStatus chainStatus in chain.ChainStatus)
                        {
                            if (chainStatus.Status != X509ChainStatusFlags.NotTimeValid && chainStatus.Status != X509ChainStatusFlags.OfflineRevocation && chainStatus.Status != X509ChainStatusFlags.RevocationStatusUnknown)
                            {
                                chainResult = false;
                            }
                        }

                        if (!chainResult)
                        {
                            result.Status = CertificateValidationResult.CertificateStatus.ChainValidationError;
                            result.StatusText = "인증서 체인검사를 실패 하였습니다.";
                            return result;
                        }
                    }
                }
                catch (Exception)
                {
                    result.Status = CertificateValidationResult.CertificateStatus.ChainValidationError;
                    result.StatusText = "인증서 체인검사를 실패 하였습니다.";
                    return result;
                }

                // The expiry text is parsed back with Convert.ToDateTime and compared with the
                // time from SystemTools.ShellHelper.GetNetworkTime.
                if (Convert.ToDateTime(cert.GetExpirationDateString()) <= SystemTools.ShellHelper.GetNetworkTime())
                {
                    result.Status = CertificateValidationResult.CertificateStatus.Expired;
                    result.StatusText = "유효기간이 지난 인증서 입니다.";
                    return result;
                }
            }
            catch (Exception e)
            {
                result.Status = CertificateValidationResult.CertificateStatus.Exception;
                result.StatusText = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Judges the certificate as of the signing time, so events after signing do not fail the
        /// signer.
        /// </summary>
        private CertificateValidationForSignResult SignerCertificateValidationAndSignVerify(X509Certificate2 certificate, List<VAClient.KeyUsage> keyUsage, DateTime signedDate)
        {
            VAClient va = new VAClient();
            CertificateValidationForSignResult result = default(CertificateValidationForSignResult);
            result.message = "";
            result.status = ValidationStatus.Good;
            
            // The signing date must lie within NotBefore..NotAfter, otherwise the signer fails
            // before any online check.
            if (signedDate > certificate.NotAfter || signedDate < certificate.NotBefore)
            {
                result.message = "서명인증서의 유효기간이 서명시간에 미치지 못하는 서명입니다.(사용 중지)";
                result.status = ValidationStatus.Fail;
                return result;
            }

            VAClient.CertificateValidationClass certValidaiotn = va.ValidateCertificateEntirely(certificate, keyUsage);
            


            // Revocation (OCSP or CRL) later than the signing date, or a period failure while the
            // expiry is after the signing date, keeps Good. Example: revoked a month after signing
            // gives Good, revoked before it gives Fail.
            if (certValidaiotn.certificateValidationStatus != VAClient.CertificateValidationStatus.Good)
            {
                if (!(certValidaiotn.certificateValidationStatus == VAClient.CertificateValidationStatus.OCSPValidationRevoked && certValidaiotn.revocationTime > signedDate))
                {
                    if (!(certValidaiotn.certificateValidationStatus == VAClient.CertificateValidationStatus.CRLValidationRevoked && certValidaiotn.revocationTime > signedDate))
                    {
                        if(!(certValidaiotn.certificateValidationStatus == VAClient.CertificateValidationStatus.PeriodValidationFailed && Convert.ToDateTime(certificate.GetExpirationDateString()) > signedDate))
                        {
                            // Incomplete checks and a key usage mismatch give Untrust rather than
                            // Fail; every other non-Good status gives Fail.
                            if (certValidaiotn.certificateValidationStatus == VAClient.CertificateValidationStatus.ValidationException || certValidaiotn.certificateValidationStatus == VAClient.CertificateValidationStatus.CRLAndOCSPValidationError || certValidaiotn.certificateValidationStatus == VAClient.CertificateValidationStatus.OCSPValidationException)
                            {
                                result.message = "인증서 유효성 검사를 완전히 진행하지 못했습니다.(OCSP , CRL 체크 오류 등의 내부 오류)";
                                result.status = ValidationStatus.Untrust;
                            }
                            else if (certValidaiotn.certificateValidationStatus == VAClient.CertificateValidationStatus.KeyUsageValidationFailed)
                            {
                                result.message = "인증서의 용도가 서명용이 아닌 다른용도 입니다.";
                                result.status = ValidationStatus.Untrust;
                            }
                            else
                            {
                                result.message = "서명인증서의 유효성 검사에 실패하였습니다.";
                                result.status = ValidationStatus.Fail;
                            }
                        }
                    }
                }
            }
            
            return result;
        }
        
    }
}
