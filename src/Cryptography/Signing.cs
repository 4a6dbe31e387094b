using System;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Security.Cryptography;
using QUADATO.Harness.Common.Extensions;
using System.Xml.Linq;

namespace QUADATO.Harness.Common.Cryptography
{
    /// <summary>
    /// Digital signature implementation.
    /// </summary>
    public static class Signing
    {
        #region Fields

        /// <summary>
        /// Both signing and verification load this key, so the container name only selects the
        /// provider; the key material always comes from this string.
        /// </summary>
        public const string DEFAULT_RSA_KEY =
            @"<RSAKeyValue>
                <Modulus>MODULUS_PLACEHOLDER</Modulus>
                <Exponent>EXPONENT_PLACEHOLDER</Exponent>
                <P>P_PLACEHOLDER</P>
                <Q>Q_PLACEHOLDER</Q>
                <DP>DP_PLACEHOLDER</DP>
                <DQ>DQ_PLACEHOLDER</DQ>
                <InverseQ>INVERSEQ_PLACEHOLDER</InverseQ>
                <D>D_PLACEHOLDER</D>
            </RSAKeyValue>";

        #endregion

        #region Public methods - signing

        /// <summary>
        /// Performs a digital signature of an element.
        /// </summary>
        /// <param name="elementToSign">XML element with fields to sign.</param>
        /// <param name="keyContainerName">Secure Key Container name.</param>
        /// <param name="objectId">Unique object identifier in XML for element - must be provided, because if we signing more objects at once,
        /// the id is needed for verification of concrete singed part.
        /// Only elements with specified Id can be signed.</param>
        /// <returns>XML element with content signed.</returns>
        public static XElement SignXml(XElement elementToSign, string keyContainerName, string objectId)
        {
            // Converts to XmlElement through the CspParameters overload and back to XElement.
            CspParameters cspParameters = new CspParameters();
            cspParameters.KeyContainerName = keyContainerName;
            return Signing.SignXml(elementToSign, cspParameters, objectId);
        }
        
        /// <summary>
        /// Performs a digital signature of an element.
        /// </summary>
        /// <param name="elementToSign">XML element with fields to sign.</param>
        /// <param name="parameters">Crypto Service Provider parameters</param>
        /// <param name="objectId">Unique object identifier in XML for element - must be provided, because if we signing more objects at once,
        /// the id is needed for verification of concrete singed part. 
        /// Only elements with specified Id can be signed.</param>
        /// <returns>XML element with content signed.</returns>
        public static XmlElement SignXml(XmlElement elementToSign, CspParameters parameters, string objectId)
        {
            RSACryptoServiceProvider keyToSign = new RSACryptoServiceProvider(parameters);
            // Replaces whatever key the named container held with the key above.
            keyToSign.FromXmlString(Signing.DEFAULT_RSA_KEY);

            // With no document, the signed data is embedded in the Signature element itself.
            SignedXml signedXml = new SignedXml() { SigningKey = keyToSign };

            // data to sign
            DataObject dataObject = new DataObject()
            {
                Data = elementToSign.SelectNodes("/child::*"),
                Id = objectId
            };

            signedXml.AddObject(dataObject);
            
            // The "#" URI resolves to the DataObject's Id above, so objectId must be non-empty and
            // a valid XML id.
            Reference reference = new Reference() { Uri = "#" + objectId };
            signedXml.AddReference(reference);

            signedXml.ComputeSignature();
            // Returns a new Signature element holding the signed data; the input element is not
            // changed.
            return signedXml.GetXml();
        }

        /// <summary>
        /// Performs a digital signature of an element.
        /// </summary>
        /// <param name="elementToSign">XML element with fields to sign.</param>
        /// <param name="parameters">Crypto Service Provider parameters</param>
        /// <param name="objectId">Unique object identifier in XML for element - must be provided, because if we signing more objects at once,
        /// the id is needed for verification of concrete singed part. 
        /// Only elements with specified Id can be signed.</param>
        /// <returns>XML element with content signed.</returns>
        public static XElement SignXml(XElement elementToSign, CspParameters parameters, string objectId)
        {
            return Signing.SignXml(elementToSign.ToXmlElement(), parameters, objectId).ToXElement();
        }

        #endregion

        #region Public methods - verification

        /// <summary>
        /// Verifies digitally signed element. If the element is not signed, verification fails.
        /// </summary>
        /// <param name="element">XML element that is supposed to be digitally signed.</param>
        /// <param name="keyContainerName">Secure Key Container name.</param>
        /// <returns>True if the element is verified, false if verification failed.</returns>
        public static bool VerifyXml(XElement element, string keyContainerName)
        {
            CspParameters cspParameters = new CspParameters();
            cspParameters.KeyContainerName = keyContainerName;

            return Signing.VerifyXml(element, cspParameters);
        }

        /// <summary>
        /// Verifies digitally signed element. If the element is not signed, verification fails.
        /// </summary>
        /// <param name="element">XML element that is supposed to be digitally signed.</param>
        /// <param name="parameters">Crypto Service Provider parameters.</param>
        /// <returns>True if the element is verified, false if verification failed.</returns>
        public static bool VerifyXml(XmlElement element, CspParameters parameters)
        {
            RSACryptoServiceProvider key = new RSACryptoServiceProvider(parameters);
            key.FromXmlString(Signing.DEFAULT_RSA_KEY);

            // Built over element so that "#id" references resolve against its content.
            SignedXml signedXml = new SignedXml(element);
            // Searches descendants only and matches the unprefixed name; passing the Signature
            // element itself, or a "ds:Signature", returns false.
            XmlNodeList xmlList = element.GetElementsByTagName("Signature");
            if (xmlList.Count > 0)
            {
                signedXml.LoadXml(xmlList[0] as XmlElement);
                // Checked only against the given key; any key information inside the signature is
                // not used.
                return signedXml.CheckSignature(key);
            }

            return false;
        }

        /// <summary>
        /// Verifies digitally signed element. If the element is not signed, verification fails.
        /// </summary>
        /// <param name="element">XML element that is supposed to be digitally signed.</param>
        /// <param name="parameters">Crypto Service Provider parameters.</param>
        /// <returns>True if the element is verified, false if verification failed.</returns>
        public static bool VerifyXml(XElement element, CspParameters parameters)
        {
            return Signing.VerifyXml(element.ToXmlElement(), parameters);
        }

        /// <summary>
        /// Verifies digitally signed element. If the element is not signed, verification fails.
        /// </summary>
        /// <param name="path">XML element file path that is supposed to be digitally signed.</param>
        /// <param name="keyContainerName">Secure Key Container name.</param>
        /// <returns>True if the element is verified, false if verification failed.</returns>
        public static bool VerifyXml(string path, string keyContainerName)
        {
            CspParameters cspParameters = new CspParameters();
            cspParameters.KeyContainerName = keyContainerName;

            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(path);
            // The whole file is loaded and its root element is checked.
            return Signing.VerifyXml(xdoc.DocumentElement, cspParameters);
        }

        /// <summary>
        /// Encrypt data with the specified RSA key.
        /// </summary>
        /// <param name="source">data for encryption.</param>
        /// <param name="xmlKey">RSA key.</param>
        public static byte[] RSAEncrypt(byte[] source, string xmlKey)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // The key generated by the default constructor is replaced by xmlKey below.
            RSACryptoServiceProvider cipher = new RSACryptoServiceProvider();
            cipher.FromXmlString(xmlKey);
            // false selects PKCS#1 v1.5 padding, which limits input to key bytes minus 11; a
            // 1024-bit key takes at most 117 bytes.
            return cipher.Encrypt(source, false);
        }


        /// <summary>
        /// Decripts encrypted data with the specified RSA key.
        /// </summary>
        /// <param name="source">data for decription.</param>
        /// <param name="xmlKey">RSA key (private exponent is necessary for decription).</param>
        public static byte[] RSADecrypt(byte[] source, string xmlKey)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            RSACryptoServiceProvider cipher = new RSACryptoServiceProvider();
            cipher.FromXmlString(xmlKey);
            // Needs the private parameters in xmlKey, and the padding flag must match the one used
            // for encryption.
            return cipher.Decrypt(source, false);
        }

        #endregion
    }
}
