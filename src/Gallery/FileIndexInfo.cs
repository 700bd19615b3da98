/*
 * Pairs a file name with an integer position and orders such pairs by position alone, so sorting a
 * collection of them gives index order whatever the file names are.
 */
using System;

namespace Common.Gallery
{
    public class FileIndexInfo : IComparable
    {
        private int _index;
        public int Index {
            get { return _index; }
            set { _index = value; }
        }
        private string _filename;
        public string Filename {
            get { return _filename; }
            set { _filename = value; }
        }

        public FileIndexInfo(int index, string filename)
        {
            Index = index;
            Filename = filename;
        }

        public int CompareTo(object obj)
        {
            //objがFileIndexInfoでない場合は-1を返す
            if (!(obj is FileIndexInfo))
            {
                // Any argument that is not a FileIndexInfo, null included, makes this instance
                // sort first.
                return -1;
            }

            FileIndexInfo other = (FileIndexInfo)obj;
            //番号の比較
            if (Index > other.Index)
            {
                return 1;
            }
            if (Index == other.Index)
                return 0;

            return -1;
        }
    }
}
