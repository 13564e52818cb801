using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using Belrera.Common;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Belrera.DMSIntegration.DMSiHTTPMessaging {

    /// <summary>
    /// Makes the certificate authority and the server certificate of the HTTPS listener, and keeps
    /// them in the Windows certificate stores.
    /// </summary>
    public static class CertificateGenerator {

        /// <summary>
        /// RSA modulus size in bits for both the authority key and the server key.
        /// </summary>
        private const int keyStrength = 2048;
        /// <summary>
        /// BouncyCastle's name for SHA-256 with RSA; both certificates are signed with it.
        /// </summary>
        private const string signatureAlgorithm = "SHA256WITHRSA";

        /// <summary>
        /// Throws HTTPSPortException with the port number when something already listens on one of
        /// the addresses' ports.
        /// </summary>
        public static void PortIsAvailable(params Uri[] baseAddresses) {
            // Lists listeners on every local address, so the host of each address is never
            // compared, only its port.
            IPEndPoint[] listeners = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
            foreach (var addr in baseAddresses) {
                if (listeners.Any(e => e.Port == addr.Port)) {
                    // The first busy port stops the check, and later addresses are not looked at.
                    throw new HTTPSPortException(addr.Port.ToString());
                }
            }
        }

        public static bool CertExists(string subjectName, string issuer, StoreName storeName, StoreLocation storeLocation) {
            X509Store store = new X509Store(storeName, storeLocation);
            store.Open(OpenFlags.ReadOnly);
            try {
                // validOnly is true in both searches, so only certificates whose chain validates
                // count. An expired certificate, or one whose authority is not trusted, reads as
                // absent. Both names match on part of the name.
                return store.Certificates.Find(X509FindType.FindByIssuerName, issuer, true)
                                         .Find(X509FindType.FindBySubjectName, subjectName, true).Count > 0;
            }
            finally {
                store.Close();
            }
        }

        public static void RemoveCertificate(string name, StoreName storeName, StoreLocation storeLocation, X509FindType findType) {
            X509Store store = new X509Store(storeName, storeLocation);
            store.Open(OpenFlags.ReadWrite);
            try {
                // validOnly is false here, so expired or untrusted matches are removed too. No
                // match removes nothing.
                store.RemoveRange(store.Certificates.Find(findType, name, false));
            }
            finally {
                store.Close();
            }
        }

        public static bool AddCertToStore(X509Certificate2 certificate, StoreName storeName, StoreLocation storeLocation) {
            try {
                X509Store store = new X509Store(storeName, storeLocation);
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
                store.Close();
                return true;
            }
            catch (Exception e) {
                Log.Error.Exception($"Adding certificate {certificate.Subject} to store {storeName}", e);
                return false;
            }
        }

        /// <summary>
        /// A self-signed certificate authority. Its private key and authority key identifier come
        /// back for signing the server certificate.
        /// </summary>
        public static X509Certificate2 GenerateCaCertificate(string subjectName, ref AsymmetricKeyParameter caPrivateKey, ref AuthorityKeyIdentifier authorityKeyIdentifier) {
            SecureRandom random = new SecureRandom(new CryptoApiRandomGenerator());
            AsymmetricCipherKeyPair keyPair = generateKeyPair(random);
            X509Name subjectDN = new X509Name(subjectName);
            // A random positive serial of at most 63 bits, between 1 and long.MaxValue.
            BigInteger serialNumber = BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.ValueOf(long.MaxValue), random);

            // The same name as issuer and subject makes the certificate self-signed.
            X509V3CertificateGenerator certificateGenerator = createGenerator(serialNumber, subjectDN, subjectDN, keyPair.Public);
            // Critical, so a verifier that cannot read it must reject the certificate. The true
            // marks it as an authority that may sign others.
            certificateGenerator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(true));
            // Handed back so that server certificates carry the same identifier and can be linked
            // to this authority by key, name and serial.
            authorityKeyIdentifier = new AuthorityKeyIdentifier(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(keyPair.Public),
                                                                new GeneralNames(new GeneralName(subjectDN)), serialNumber);
            certificateGenerator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, authorityKeyIdentifier);

            X509Certificate certificate = certificateGenerator.Generate(new Asn1SignatureFactory(signatureAlgorithm, keyPair.Private, random));
            // The private key leaves only through this parameter. The returned certificate is
            // built from encoded bytes alone and holds no key.
            caPrivateKey = keyPair.Private;
            return new X509Certificate2(certificate.GetEncoded());
        }

        /// <summary>
        /// A server certificate for the subject, signed by the certificate authority, with its
        /// private key.
        /// </summary>
        public static X509Certificate2 GenerateCertificate(string issuerName, AsymmetricKeyParameter issuerPrivateKey, string subjectName, AuthorityKeyIdentifier authorityKeyIdentifier) {
            SecureRandom random = new SecureRandom(new CryptoApiRandomGenerator());
            AsymmetricCipherKeyPair keyPair = generateKeyPair(random);
            X509Name subjectDN = new X509Name(subjectName);
            BigInteger serialNumber = BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.ValueOf(long.MaxValue), random);

            // issuerName has to be the authority's subject name exactly, or the chain cannot be
            // built.
            X509V3CertificateGenerator certificateGenerator = createGenerator(serialNumber, new X509Name(issuerName), subjectDN, keyPair.Public);
            certificateGenerator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, authorityKeyIdentifier);
            certificateGenerator.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyPurposeID.IdKPServerAuth));
            // Browsers match the host against the subject alternative name: the host or IP address of the common name.
            string host = subjectDN.GetValueList(X509Name.CN).Cast<string>().FirstOrDefault() ?? string.Empty;
            certificateGenerator.AddExtension(X509Extensions.SubjectAlternativeName, false,
                new GeneralNames(new GeneralName(IPAddress.TryParse(host, out _) ? GeneralName.IPAddress : GeneralName.DnsName, host)));

            // Signed with the authority's key. The new key pair only supplies the certified public
            // key.
            X509Certificate certificate = certificateGenerator.Generate(new Asn1SignatureFactory(signatureAlgorithm, issuerPrivateKey, random));

            // The certificate and its private key go to .NET through PKCS#12, kept in the machine's key store.
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            X509CertificateEntry certificateEntry = new X509CertificateEntry(certificate);
            store.SetCertificateEntry(subjectName, certificateEntry);
            // The key entry's chain holds only the server certificate, under the subject name as
            // alias.
            store.SetKeyEntry(subjectName, new AsymmetricKeyEntry(keyPair.Private), new[] { certificateEntry });
            // The password lives only for this in-memory transfer, so a new one each time is
            // enough.
            string password = Guid.NewGuid().ToString();
            using (MemoryStream stream = new MemoryStream()) {
                store.Save(stream, password.ToCharArray(), random);
                // MachineKeySet stores the key for the machine rather than the user. PersistKeySet
                // keeps it after this object is disposed. Exportable allows exporting it again.
                return new X509Certificate2(stream.ToArray(), password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
            }
        }

        public static void SaveToFile(X509Certificate2 certificate, string fileName) {
            // Cert exports only the public certificate in DER, never the private key.
            File.WriteAllBytes(fileName, certificate.Export(X509ContentType.Cert));
        }

        private static AsymmetricCipherKeyPair generateKeyPair(SecureRandom random) {
            RsaKeyPairGenerator keyPairGenerator = new RsaKeyPairGenerator();
            keyPairGenerator.Init(new KeyGenerationParameters(random, keyStrength));
            return keyPairGenerator.GenerateKeyPair();
        }

        private static X509V3CertificateGenerator createGenerator(BigInteger serialNumber, X509Name issuerDN, X509Name subjectDN, AsymmetricKeyParameter publicKey) {
            X509V3CertificateGenerator certificateGenerator = new X509V3CertificateGenerator();
            certificateGenerator.SetSerialNumber(serialNumber);
            certificateGenerator.SetIssuerDN(issuerDN);
            certificateGenerator.SetSubjectDN(subjectDN);
            // Valid from midnight UTC of today. A certificate made at 14:00 UTC is valid from
            // 00:00 that day, and expires ten years later on the same date.
            certificateGenerator.SetNotBefore(DateTime.UtcNow.Date);
            certificateGenerator.SetNotAfter(DateTime.UtcNow.Date.AddYears(10));
            certificateGenerator.SetPublicKey(publicKey);
            return certificateGenerator;
        }
    }
}
