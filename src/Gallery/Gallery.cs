/*
 * Describes a shape gallery with Chinese and English names and authors, a date text, a system flag
 * and its shapes; the display text picks the language from the current thread's culture.
 */
using System;
using System.Collections.Generic;

namespace Common.Gallery {
    public class Gallery {
        public bool IsSystemGallery { get; set; }
        public string NameZh { get; set; }
        public string NameEn { get; set; }
        public string AuthorZh { get; set; }
        public string AuthorEn { get; set; }
        public string Date { get; set; }
        public List<ShapeInfo> Shapes { get; set; }

        /// <summary>
        /// Starting with an empty list lets AddShape work at once; setting Shapes to null later
        /// makes AddShape throw.
        /// </summary>
        public Gallery() {
            Shapes = new List<ShapeInfo>();
        }

        public void AddShape(ShapeInfo s) {
            Shapes.Add(s);
        }

        public override string ToString() {
            // Only culture name zh-CN, any letter case, selects Chinese; zh-TW falls back to
            // English.
            if(System.Threading.Thread.CurrentThread.CurrentCulture.Name.ToUpper().Equals("ZH-CN")) {
                return NameZh + " (" + AuthorZh + " @ " + Date + ")";
            }
            return NameEn + " (" + AuthorEn + " @ " + Date + ")";
        }
    }
}
