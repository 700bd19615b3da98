/*
 * Checks XmlCrypter round trips and the checks it makes when reading. Save writes TEXT through
 * EncryptXmlStringAndSave into a temporary folder for each test, with the gallery and user-gallery
 * flags and an optional picture. The tests then decrypt with matching or mismatched header and
 * gallery flags, or alter the stored content. They expect either the text back or a specific
 * exception.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Common.Exceptions;
using Common.Utilities;
using Xunit;

namespace Common.Tests
{
    public class XmlCrypterTests : IDisposable
    {
        private const string TEXT = "<Gallery><Shape>M0,0 L10,10</Shape></Gallery>";
        private const string HEADER = "TestHeader";
        private const string ROOT = "TestFile";
        private const string KEY = "test key";
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("0123456789abcdef");
        /// <summary>
        /// A random folder, created in the constructor and deleted with its contents in Dispose.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public XmlCrypterTests()
        {
            Directory.CreateDirectory(this._folder);
        }

        public void Dispose()
        {
            Directory.Delete(this._folder, true);
        }

        /// <summary>
        /// A picSize of -1 and a null picBase64 are the values passed for files without a picture.
        /// </summary>
        private string Save(string name, bool isGallery, bool isUserGallery, long picSize = -1, string picBase64 = null)
        {
            string file = Path.Combine(this._folder, name);
            XmlCrypter.EncryptXmlStringAndSave(TEXT, HEADER, ROOT, KEY, IV, file, picSize, picBase64, isGallery, isUserGallery);
            return file;
        }

        [Fact]
        public void SettingsAndGalleryFilesComeBackAsWritten()
        {
            Assert.Equal(TEXT, XmlCrypter.GetDecryptedStringFromXml(Save("settings.xml", false, false), HEADER, ROOT, KEY, IV));
            // Reading back passes the same gallery flags that were used when saving.
            Assert.Equal(TEXT, XmlCrypter.GetDecryptedStringFromXml(Save("system.xml", true, false), HEADER, ROOT, KEY, IV, true, false));
            Assert.Equal(TEXT, XmlCrypter.GetDecryptedStringFromXml(Save("user.xml", true, true), HEADER, ROOT, KEY, IV, true, true));

            XmlDocument doc = new XmlDocument();
            // With a picture, its size and base64 are written to Picture/Pic_Size and
            // Picture/Pic_Base64 under the root.
            doc.Load(Save("picture.xml", false, false, 3, "AQID"));
            Assert.Equal("3", doc[ROOT]["Picture"]["Pic_Size"].InnerText);
            Assert.Equal("AQID", doc[ROOT]["Picture"]["Pic_Base64"].InnerText);
        }

        [Fact]
        public void WrongHeaderAlteredContentAndWrongGalleryTypeThrow()
        {
            string file = Save("system.xml", true, false);
            // A wrong header gives a plain Exception.
            Assert.Throws<Exception>(() => XmlCrypter.GetDecryptedStringFromXml(file, "OtherHeader", ROOT, KEY, IV, true, false));

            // Reading a system gallery as a user gallery reports User, the type that was expected,
            // along with the file's path.
            GalleryTypeWrongException wrongType = Assert.Throws<GalleryTypeWrongException>(() => XmlCrypter.GetDecryptedStringFromXml(file, HEADER, ROOT, KEY, IV, true, true));
            Assert.Equal(GalleryTypeWrongType.User, wrongType.WrongType);
            Assert.Equal(file, wrongType.GalleryDataFileName);
            // "UserCreator" ends in "Creator" too.
            wrongType = Assert.Throws<GalleryTypeWrongException>(() => XmlCrypter.GetDecryptedStringFromXml(Save("user.xml", true, true), HEADER, ROOT, KEY, IV, true, false));
            // The reverse case reports System.
            Assert.Equal(GalleryTypeWrongType.System, wrongType.WrongType);

            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            // The content is replaced by another validly encrypted text, so decryption succeeds
            // but the MD5 check fails.
            doc[ROOT]["Content"].InnerText = new AesCrypter(KEY, IV).Encrypt("altered");
            doc.Save(file);
            Assert.Throws<Md5VerifyFailedException>(() => XmlCrypter.GetDecryptedStringFromXml(file, HEADER, ROOT, KEY, IV, true, false));
        }
    }
}
