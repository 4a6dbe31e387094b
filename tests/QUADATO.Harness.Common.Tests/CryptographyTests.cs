/*
 * Tests for the cryptography helpers. Encrypter is expected to round-trip strings, byte arrays and
 * files with the same password. Signing is expected to round-trip with an RSA key pair given as
 * XML. DeviceID hashes are checked for stability and for the shape that ComputerIDReader accepts.
 * DeviceID instances are built through their non-public constructor by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using QUADATO.Harness.Common.ComputerID;
using QUADATO.Harness.Common.Cryptography;
using Xunit;

namespace QUADATO.Harness.Common.Tests
{
    public class CryptographyTests
    {
        [Fact]
        public void Encrypter_RoundTripsWithThePasswordOnly()
        {
            var cipher = Encrypter.Encrypt("wiring list", "pass");
            Assert.NotEqual("wiring list", cipher);
            Assert.Equal("wiring list", Encrypter.Decrypt(cipher, "pass"));
            // A wrong password may throw CryptographicException or yield other text. The test
            // accepts both, as long as the plain text is not recovered.
            string wrong;
            try
            {
                wrong = Encrypter.Decrypt(cipher, "other");
            }
            catch (CryptographicException)
            {
                wrong = null;
            }
            Assert.NotEqual("wiring list", wrong);

            // 5000 bytes, each index cast to byte, so the values wrap from 255 back to 0 many
            // times.
            var data = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
            Assert.Equal(data, Encrypter.Decrypt(Encrypter.Encrypt(data, "pass"), "pass"));

            var folder = Path.Combine(Path.GetTempPath(), "enc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllBytes(Path.Combine(folder, "plain"), data);
                Encrypter.Encrypt(Path.Combine(folder, "plain"), Path.Combine(folder, "sealed"), "pass");
                Encrypter.Decrypt(Path.Combine(folder, "sealed"), Path.Combine(folder, "opened"), "pass");
                Assert.NotEqual(data, File.ReadAllBytes(Path.Combine(folder, "sealed")));
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "opened")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }

            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                var message = Encoding.UTF8.GetBytes("licence text");
                // Encrypts with the public key only and decrypts with the full key pair, including
                // the private part.
                var encrypted = Signing.RSAEncrypt(message, rsa.ToXmlString(false));
                Assert.Equal(message, Signing.RSADecrypt(encrypted, rsa.ToXmlString(true)));
            }
        }

        private static DeviceID NewDeviceID(string id)
            => (DeviceID)Activator.CreateInstance(typeof(DeviceID), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { id }, null);

        [Fact]
        public void DeviceHashes_AreStableAndFitTheComputerHashPattern()
        {
            // The hash is expected to be three to six upper-case hex digits. It should be equal
            // for equal ids and differ when one character of the id changes.
            var hash = NewDeviceID("|Intel|3200|").ComputeHash();
            Assert.Matches("^[0-9A-F]{3,6}$", hash);
            Assert.Equal(hash, NewDeviceID("|Intel|3200|").ComputeHash());
            Assert.NotEqual(hash, NewDeviceID("|Intel|3300|").ComputeHash());
            Assert.Equal(0, NewDeviceID("|Intel|3200|").CompareTo(NewDeviceID("|Intel|3200|")));

            Assert.Equal("xxyyzz-xxyyzz-xxyyzz-xxyyzz-xxyyzz-xxyyzz-xxyyzz", ComputerIDReader.HashPattern);
            // Seven hash groups joined by '-' with a '#1' suffix are expected to match the
            // pattern; two groups or an empty string are not.
            Assert.True(ComputerIDReader.VerifyHashPattern(string.Join("-", Enumerable.Repeat(hash, 7)) + "#1"));
            Assert.False(ComputerIDReader.VerifyHashPattern(hash + "-" + hash + "#1"));
            Assert.False(ComputerIDReader.VerifyHashPattern(""));
        }
    }
}
