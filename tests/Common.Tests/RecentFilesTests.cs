/*
 * Checks RecentFiles against a fresh copy of the shipped empty RecentFiles.xml. The constructor
 * makes the copy and Dispose removes it, and xUnit builds a new instance of the class for each
 * test. The tests insert, delete or clean entries, then read RecentFilesList or the saved XML.
 * They check the ordering, the limit of 36, recovery from a file that fails to load and the blank
 * value left by cleaning.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Common.Settings;
using Xunit;

namespace Common.Tests
{
    public class RecentFilesTests : IDisposable
    {
        /// <summary>
        /// A random name keeps tests from sharing one file.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public RecentFilesTests()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RecentFiles.xml"), this._file);
        }

        public void Dispose()
        {
            File.Delete(this._file);
        }

        [Fact]
        public void InsertMovesAPathToTheNewestPlaceAndKeeps36()
        {
            RecentFiles recentFiles = new RecentFiles(this._file);
            recentFiles.InsertRecentFile("a");
            recentFiles.InsertRecentFile("b");
            recentFiles.InsertRecentFile("c");
            // Inserting "a" again removes its older entry and appends it as newest, so the list is
            // b, c, a with no duplicate.
            recentFiles.InsertRecentFile("a");
            Assert.Equal(new[] { "b", "c", "a" }, recentFiles.RecentFilesList);
            RecentFiles reread = new RecentFiles(this._file);
            // A second instance that reads the file gets the same order, which shows each insert
            // was saved.
            reread.ReadRecentFilesList();
            Assert.Equal(new[] { "b", "c", "a" }, reread.RecentFilesList);

            // b, c, a plus 37 more paths makes 40; only the 36 newest remain, so b, c, a and file0
            // drop out, leaving file1 to file36.
            for (int i = 0; i < 37; i++)
            {
                recentFiles.InsertRecentFile("file" + i);
            }
            Assert.Equal(Enumerable.Range(1, 36).Select(i => "file" + i), recentFiles.RecentFilesList);
        }

        [Fact]
        public void AFileThatFailsToLoadIsOverwrittenByTheTemplate()
        {
            // The template is named by the current directory followed by GetString(1300).
            string template = Environment.CurrentDirectory + ResourceStrings.ResourceStrings.GetString(1300);
            // The template receives the valid empty list, then the test's own file is made
            // unreadable, so loading it has to fall back to the template.
            File.Copy(this._file, template, true);
            File.WriteAllText(this._file, "not a settings file");
            try
            {
                RecentFiles recentFiles = new RecentFiles(this._file);
                recentFiles.InsertRecentFile("a");
                // Only "a" is listed, so nothing from the broken file survived.
                Assert.Equal(new[] { "a" }, recentFiles.RecentFilesList);
            }
            finally
            {
                // The template sits in the current directory, so it is removed even when an
                // assertion fails.
                File.Delete(template);
            }
        }

        [Fact]
        public void DeleteTakesOutOnlyAListedPath()
        {
            RecentFiles recentFiles = new RecentFiles(this._file);
            recentFiles.InsertRecentFile("a");
            recentFiles.InsertRecentFile("b");
            recentFiles.InsertRecentFile("c");
            recentFiles.DeleteRecentFile("b");
            // Deleting a path that is not listed changes nothing and does not throw.
            recentFiles.DeleteRecentFile("not listed");
            // Rereading the file shows the deletion was saved.
            recentFiles.ReadRecentFilesList();
            Assert.Equal(new[] { "a", "c" }, recentFiles.RecentFilesList);
        }

        [Fact]
        public void CleanBlanksEveryEntryInUse()
        {
            RecentFiles recentFiles = new RecentFiles(this._file);
            recentFiles.InsertRecentFile("a");
            recentFiles.InsertRecentFile("b");
            recentFiles.CleanRecentFileList();
            XmlDocument doc = new XmlDocument();
            doc.Load(this._file);
            // Under the root named by GetString(1436), the two entries filled by the inserts must
            // both hold the blank value GetString(1608).
            foreach (string entry in new[] { "S14860", "S14861" })
            {
                Assert.Equal(ResourceStrings.ResourceStrings.GetString(1608), doc["S1436"][entry].InnerText);
            }
        }
    }
}
