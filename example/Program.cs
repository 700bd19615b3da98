using System;
using System.IO;
using System.Text;
using Common.Net;
using Common.Settings;
using Common.Utilities;

namespace Example
{
    /// <summary>
    /// Does a host's part: prints the MD5 of the file named on the command line, saves its text
    /// encrypted beside it and reads it back, then adds it to its recent files and lists them.
    /// What it catches is mailed as an exception report.
    /// </summary>
    class Program
    {
        private static readonly string FILE_HEADER = "CommonExample";
        private static readonly string ROOT_ELEMENT = "ExampleFile";
        private static readonly string KEY = "example key";
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("0123456789abcdef");

        private static readonly string USER_EMAIL = "example@mail.example";

        static void Main(string[] args)
        {
            try
            {
                Run(args[0]);
            }
            catch (Exception ex)
            {
                Email.SendExceptionMail(USER_EMAIL, ex);
                Console.WriteLine("Reported by mail: " + ex.Message);
            }
        }

        static void Run(string filename)
        {
            Console.WriteLine("MD5: " + Md5Crypter.MD5OfFile(filename));

            string encryptedFilename = filename + ".xml";
            XmlCrypter.EncryptXmlStringAndSave(File.ReadAllText(filename), FILE_HEADER, ROOT_ELEMENT, KEY, IV, encryptedFilename);
            Console.WriteLine("Saved encrypted: " + encryptedFilename);
            Console.WriteLine("Decrypted: " + XmlCrypter.GetDecryptedStringFromXml(encryptedFilename, FILE_HEADER, ROOT_ELEMENT, KEY, IV));

            // The example's own settings file starts as a copy of the shipped empty one.
            string settingsFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExampleRecentFiles.xml");
            if (!File.Exists(settingsFilename))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RecentFiles.xml"), settingsFilename);
            }
            RecentFiles recentFiles = new RecentFiles(settingsFilename);
            recentFiles.InsertRecentFile(Path.GetFullPath(filename));
            Console.WriteLine("Recent files, newest last:");
            foreach (string recentFile in recentFiles.RecentFilesList)
            {
                Console.WriteLine("  " + recentFile);
            }
        }
    }
}
