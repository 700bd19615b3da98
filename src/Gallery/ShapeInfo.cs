/*
 * Holds one gallery shape: Chinese and English names, a tooltip, a geometry string with a flag
 * saying whether to use it, and image content as both an ImageSource and Base64 text.
 */
using System.Windows.Media;

namespace Common.Gallery {
    public class ShapeInfo {
        public string NameZh { get; set; }
        public string NameEn { get; set; }
        public string Tooltip {get;set;}
        public string Geometry { get; set; }
        public bool UseGeometry { get; set; }
        public ImageSource Content { get; set; }
        public string ContentBase64 { get; set; }

        /// <summary>
        /// Stores each argument as given; nothing checks that ContentBase64 and Content match.
        /// </summary>
        public ShapeInfo(string nameZh, string nameEn, string tooltip, string geo, bool useGeometry, string contentBase64, ImageSource content) {
            NameZh = nameZh;
            NameEn = nameEn;
            Tooltip = tooltip;
            Geometry = geo;
            UseGeometry = useGeometry;
            ContentBase64 = contentBase64;
            Content = content;
        }
    }
}
