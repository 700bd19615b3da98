/*
 * Checks the Common.Utilities helpers: AES round trips under keys of different lengths, the MD5
 * helpers for strings and files, shortening of long text, and indented XML output. Each test
 * compares against a literal result, so any change in format shows up here, such as hex case, the
 * ellipsis, indentation or the XML declaration.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Common.Utilities;
using Xunit;

namespace Common.Tests
{
    public class UtilitiesTests
    {
        /// <summary>
        /// 16 bytes, the AES block size.
        /// </summary>
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("0123456789abcdef");

        [Fact]
        public void AesEncryptThenDecryptGivesTheTextBack()
        {
            // A key of non-ASCII characters has more UTF-8 bytes than characters.
            foreach (string key in new[] { "short", "a key that is longer than thirty-two characters", "図形の鍵" })
            {
                // Round trips succeed for keys both shorter and longer than 32 characters.
                AesCrypter crypter = new AesCrypter(key, IV);
                string encrypted = crypter.Encrypt("<shape>text</shape>");
                Assert.NotEqual("<shape>text</shape>", encrypted);
                // A new instance with the same key and IV decrypts the text, so nothing needed for
                // decryption is kept from the encrypting instance.
                Assert.Equal("<shape>text</shape>", new AesCrypter(key, IV).Decrypt(encrypted));
            }
            // Encrypting an empty string throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new AesCrypter("short", IV).Encrypt(""));
        }

        [Fact]
        public void Md5GivesTheUpperCaseDigestOfStringsAndFiles()
        {
            // MD5("abc") has the byte 0x01, which needs its leading zero.
            const string digest = "900150983CD24FB0D6963F7D28E17F72";
            Assert.Equal(digest, Md5Crypter.MD5OfStringUTF8("abc"));
            // Code page 65001 is UTF-8, so this gives the same digest as the UTF-8 helper.
            Assert.Equal(digest, Md5Crypter.MD5OfString("abc", 65001));
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            // WriteAllText writes UTF-8 without a byte order mark, so the file's bytes are exactly
            // "abc".
            Assert.Equal(digest, Md5Crypter.MD5OfFile(file));
            File.Delete(file);
        }

        [Fact]
        public void GetSimplifiedStringCutsLongTextOnly()
        {
            // With a limit of 8, ten characters become five plus "...", eight in all; exactly
            // eight characters come back unchanged, and null stays null.
            Assert.Equal("abcde...", Utilities.Utilities.GetSimplifiedString("abcdefghij", 8));
            Assert.Equal("abcdefgh", Utilities.Utilities.GetSimplifiedString("abcdefgh", 8));
            Assert.Null(Utilities.Utilities.GetSimplifiedString(null, 8));
        }

        [Fact]
        public void XmlToStringGivesIndentedText()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<a><b>x</b></a>");
            string nl = Environment.NewLine;
            // Expected output has a declaration without encoding, two-space indentation,
            // Environment.NewLine breaks and no trailing newline.
            Assert.Equal("<?xml version=\"1.0\"?>" + nl + "<a>" + nl + "  <b>x</b>" + nl + "</a>", Utilities.Utilities.XmlToString(doc));
        }
    }
}
