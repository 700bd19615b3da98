/*
 * Keeps a most-recently-used list of file paths in an XML settings file and mirrors it in an
 * in-memory list. The constructor loads the document, replacing it with a template copy if loading
 * fails. Each public edit first calls ReadRecentFilesList to rebuild the list from the document,
 * then changes the list, writes the count element and the numbered item elements back, and saves
 * the file. Item element 0 holds the newest path while the list stores paths oldest first, so list
 * index and element number run in opposite directions. The static helpers each wrap one framework
 * call behind object parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Common.Settings
{
    public partial class RecentFiles
    {
        /// <summary>
        /// Path the settings document is loaded from and saved back to by every edit.
        /// </summary>
        private string _filepathname;

        /// <summary>
        /// Parsed settings document; it is set to null only when both load attempts fail.
        /// </summary>
        private XmlDocument _xmlRecentFiles;

        /// <summary>
        /// Paths ordered oldest first, so the last entry is the most recent one.
        /// </summary>
        private List<string> _recentFilesList;

        /// <summary>
        /// Returns the live list rather than a copy, and the next ReadRecentFilesList call clears
        /// and refills it.
        /// </summary>
        public List<string> RecentFilesList
        {
            get
            {
                return this._recentFilesList;
            }
        }

        /// <summary>
        /// Loads the settings file once. If the first load fails, the template is copied over the
        /// file and the load is retried. If the retry also fails, the exception carries the first
        /// load's error message.
        /// </summary>
        public RecentFiles(string filePathname)
        {
            this._xmlRecentFiles = new XmlDocument();
            // The initial capacity matches the 36-entry cap enforced by InsertRecentFile.
            this._recentFilesList = new List<string>(36);
            this._filepathname = filePathname;
            try
            {
                RecentFiles.LoadDocument(this._xmlRecentFiles, this._filepathname);
            }
            catch (Exception exception)
            {
                // The template overwrites a settings file that failed to load. Any exception from
                // this copy is not caught here and leaves the constructor.
                RecentFiles.CopyFile(RecentFiles.ConcatStrings(RecentFiles.GetCurrentDirectory(), RecentFiles.GetResourceString(1300)), filePathname);
                try
                {
                    // This retry reads the freshly copied template, so a failure here means the
                    // template itself could not be parsed.
                    RecentFiles.LoadDocument(this._xmlRecentFiles, this._filepathname);
                }
                catch (Exception)
                {
                    this._xmlRecentFiles = null;
                    // The message combines resource text with the error from the first load, not
                    // from the retry.
                    throw new Exception((string)RecentFiles.ConcatStrings(RecentFiles.GetResourceString(1336), RecentFiles.GetExceptionMessage(exception)));
                }
            }
        }

        /// <summary>
        /// Moves the trimmed path to the most recent position, adding it if it is new, then
        /// rewrites every item element and saves the file.
        /// </summary>
        public void InsertRecentFile(string pathname)
        {
            if (this._xmlRecentFiles == null)
            {
                return;
            }
            try
            {
                // Rebuilds the list from the document so the edit starts from what is stored on
                // disk, not from any stale in-memory state.
                this.ReadRecentFilesList();
                StringBuilder stringBuilder = new StringBuilder();
                int i;
                // Uses an ordinal, case-sensitive comparison, so paths that differ only in letter
                // case count as different entries.
                for (i = 0; i < RecentFiles.GetCount(this._recentFilesList); i++)
                {
                    if (RecentFiles.StringEquals(RecentFiles.TrimString(pathname), this._recentFilesList[i]))
                    {
                        break;
                    }
                }
                // For example, if the path is already at index 5, it is removed here and re-added
                // at the end, leaving the count unchanged.
                if (i < RecentFiles.GetCount(this._recentFilesList))
                {
                    RecentFiles.RemoveItemAt(this._recentFilesList, i);
                }
                else if (RecentFiles.GetCount(this._recentFilesList) >= 36)
                {
                    // Only a new path arriving when the list already holds 36 entries evicts index
                    // 0, the oldest entry, keeping the count at 36.
                    RecentFiles.RemoveItemAt(this._recentFilesList, 0);
                }
                this._recentFilesList.Add((string)RecentFiles.TrimString(pathname));
                RecentFiles.SetInnerText(RecentFiles.GetChildElement(RecentFiles.GetChildElement(this._xmlRecentFiles, RecentFiles.GetResourceString(1436)), RecentFiles.GetResourceString(1462)), RecentFiles.GetCount(this._recentFilesList).ToString());
                // Element i gets list[count - i - 1]. With three paths, element 2 gets list[0]
                // (oldest) and element 0 gets list[2] (newest). Each element must already exist in
                // the document, because a missing one makes the indexer return null and the write
                // throws.
                for (i = RecentFiles.GetCount(this._recentFilesList) - 1; i >= 0; i--)
                {
                    RecentFiles.RemoveBuilderChars(stringBuilder, 0, RecentFiles.GetBuilderLength(stringBuilder));
                    RecentFiles.AppendText(stringBuilder, RecentFiles.ConcatStrings(RecentFiles.GetResourceString(1486), i.ToString()));
                    RecentFiles.SetInnerText(RecentFiles.GetChildElement(RecentFiles.GetChildElement(this._xmlRecentFiles, RecentFiles.GetResourceString(1436)), stringBuilder.ToString()), this._recentFilesList[RecentFiles.GetCount(this._recentFilesList) - i - 1]);
                }
                RecentFiles.SaveDocument(this._xmlRecentFiles, this._filepathname);
            }
            catch
            {
                // Any failure, including one from the save, is replaced by a fixed resource
                // message, and the original exception is dropped.
                throw new Exception((string)RecentFiles.GetResourceString(1506));
            }
        }

        /// <summary>
        /// Overwrites the count element and every item element that was in use with fixed resource
        /// texts, then saves the file.
        /// </summary>
        public void CleanRecentFileList()
        {
            try
            {
                this.ReadRecentFilesList();
                RecentFiles.SetInnerText(RecentFiles.GetChildElement(RecentFiles.GetChildElement(this._xmlRecentFiles, RecentFiles.GetResourceString(1436)), RecentFiles.GetResourceString(1462)), RecentFiles.GetResourceString(542));
                StringBuilder stringBuilder = new StringBuilder();
                // The loop bound is the count read at the start, so exactly the elements that held
                // paths are overwritten.
                for (int i = RecentFiles.GetCount(this._recentFilesList) - 1; i >= 0; i--)
                {
                    RecentFiles.RemoveBuilderChars(stringBuilder, 0, RecentFiles.GetBuilderLength(stringBuilder));
                    RecentFiles.AppendText(stringBuilder, RecentFiles.ConcatStrings(RecentFiles.GetResourceString(1486), i.ToString()));
                    RecentFiles.SetInnerText(RecentFiles.GetChildElement(RecentFiles.GetChildElement(this._xmlRecentFiles, RecentFiles.GetResourceString(1436)), stringBuilder.ToString()), RecentFiles.GetResourceString(1608));
                }
                RecentFiles.SaveDocument(this._xmlRecentFiles, this._filepathname);
            }
            catch (Exception)
            {
                throw new Exception((string)RecentFiles.GetResourceString(1620));
            }
        }

        /// <summary>
        /// Removes the trimmed path if present, then rewrites and saves the file even when nothing
        /// matched.
        /// </summary>
        public void DeleteRecentFile(string pathname)
        {
            if (this._xmlRecentFiles == null)
            {
                return;
            }
            try
            {
                this.ReadRecentFilesList();
                StringBuilder stringBuilder = new StringBuilder();
                int index;
                for (index = 0; index < RecentFiles.GetCount(this._recentFilesList); index++)
                {
                    if (RecentFiles.StringEquals(RecentFiles.TrimString(pathname), this._recentFilesList[index]))
                    {
                        break;
                    }
                }
                if (index < RecentFiles.GetCount(this._recentFilesList))
                {
                    RecentFiles.RemoveItemAt(this._recentFilesList, index);
                }
                // When the count shrinks, the highest item element keeps its old text, but reads
                // stop at the stored count and so ignore it.
                RecentFiles.SetInnerText(RecentFiles.GetChildElement(RecentFiles.GetChildElement(this._xmlRecentFiles, RecentFiles.GetResourceString(1436)), RecentFiles.GetResourceString(1462)), RecentFiles.GetCount(this._recentFilesList).ToString());
                for (int i = RecentFiles.GetCount(this._recentFilesList) - 1; i >= 0; i--)
                {
                    RecentFiles.RemoveBuilderChars(stringBuilder, 0, RecentFiles.GetBuilderLength(stringBuilder));
                    RecentFiles.AppendText(stringBuilder, RecentFiles.ConcatStrings(RecentFiles.GetResourceString(1486), i.ToString()));
                    RecentFiles.SetInnerText(RecentFiles.GetChildElement(RecentFiles.GetChildElement(this._xmlRecentFiles, RecentFiles.GetResourceString(1436)), stringBuilder.ToString()), this._recentFilesList[RecentFiles.GetCount(this._recentFilesList) - i - 1]);
                }
                RecentFiles.SaveDocument(this._xmlRecentFiles, this._filepathname);
            }
            catch
            {
                throw new Exception((string)RecentFiles.GetResourceString(1620));
            }
        }

        /// <summary>
        /// Clears the list, then refills it from the document by reading items from element count-1
        /// down to element 0.
        /// </summary>
        public void ReadRecentFilesList()
        {
            if (this._xmlRecentFiles == null)
            {
                return;
            }
            try
            {
                RecentFiles.ClearList(this._recentFilesList);
                // A non-numeric count makes Convert.ToInt32 throw, and the catch turns that into
                // the generic read error. A count of zero or less leaves the list empty.
                int count = RecentFiles.ParseInt(RecentFiles.TrimString(RecentFiles.GetInnerText(RecentFiles.GetChildElement(RecentFiles.GetChildElement(this._xmlRecentFiles, RecentFiles.GetResourceString(1436)), RecentFiles.GetResourceString(1462)))));
                StringBuilder stringBuilder = new StringBuilder();
                // With a count of 3, elements 2, 1 and 0 are appended in that order, so the newest
                // path, stored in element 0, ends up last in the list.
                for (int i = count - 1; i >= 0; i--)
                {
                    RecentFiles.RemoveBuilderChars(stringBuilder, 0, RecentFiles.GetBuilderLength(stringBuilder));
                    RecentFiles.AppendText(stringBuilder, RecentFiles.ConcatStrings(RecentFiles.GetResourceString(1486), i.ToString()));
                    this._recentFilesList.Add((string)RecentFiles.GetInnerText(RecentFiles.GetChildElement(RecentFiles.GetChildElement(this._xmlRecentFiles, RecentFiles.GetResourceString(1436)), stringBuilder.ToString())));
                }
            }
            catch
            {
                // If a read fails partway through, the list has already been cleared and may hold
                // only some of the entries.
                throw new Exception((string)RecentFiles.GetResourceString(1726));
            }
        }

        /// <summary>
        /// Like every helper below, this casts its object arguments back to the concrete type, and
        /// passing the wrong type throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LoadDocument(object document, object path)
        {
            ((XmlDocument)document).Load((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentDirectory()
        {
            return Environment.CurrentDirectory;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceString(int id)
        {
            return ResourceStrings.ResourceStrings.GetString(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            // string.Concat treats a null argument as an empty string.
            return string.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyFile(object source, object destination)
        {
            // Passing true lets the copy overwrite an existing destination file.
            File.Copy((string)source, (string)destination, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object exception)
        {
            return ((Exception)exception).Message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object TrimString(object pathname)
        {
            return ((string)pathname).Trim();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object pathname, object other)
        {
            // Ordinal and case-sensitive; a null first argument throws NullReferenceException.
            return ((string)pathname).Equals((string)other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetCount(object list)
        {
            return ((List<string>)list).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RemoveItemAt(object list, int index)
        {
            ((List<string>)list).RemoveAt(index);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetChildElement(object node, object name)
        {
            // XmlNode's string indexer returns the first child element with that name, or null if
            // there is none.
            return ((XmlNode)node)[(string)name];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetInnerText(object node, object text)
        {
            ((XmlNode)node).InnerText = (string)text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetBuilderLength(object builder)
        {
            return ((StringBuilder)builder).Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RemoveBuilderChars(object builder, int startIndex, int length)
        {
            return ((StringBuilder)builder).Remove(startIndex, length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendText(object builder, object text)
        {
            return ((StringBuilder)builder).Append((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SaveDocument(object document, object path)
        {
            ((XmlDocument)document).Save((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearList(object list)
        {
            ((List<string>)list).Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetInnerText(object node)
        {
            return ((XmlNode)node).InnerText;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ParseInt(object text)
        {
            // Convert.ToInt32 throws FormatException for non-numeric text and OverflowException
            // for values outside the Int32 range.
            return Convert.ToInt32((string)text);
        }
    }
}
