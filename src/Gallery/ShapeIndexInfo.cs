/*
 * Holds an index, two names and a geometry string for one shape, and orders shapes by ascending
 * index so that a collection of them can be sorted.
 */
using System;

namespace Common.Gallery
{
    public class ShapeIndexInfo : IComparable
    {
        public int Index { get; set; }
        public string NameZh { get; set; }
        public string NameEn { get; set; }
        public string GeoString { get; set; }

        public ShapeIndexInfo(int index, string nameZh, string nameEn, string geoString)
        {
            Index = index;
            NameZh = nameZh;
            NameEn = nameEn;
            GeoString = geoString;
        }

        public int CompareTo(object obj)
        {
            if (obj is ShapeIndexInfo o)
            {
                if (this.Index == o.Index)
                    return 0;
                else if (this.Index > o.Index)
                    return 1;
                else
                    return -1;
            }
            else
            {
                // Any argument that is not a ShapeIndexInfo, null included, returns -1, so this
                // instance sorts before it.
                return -1;
            }
        }
    }
}
