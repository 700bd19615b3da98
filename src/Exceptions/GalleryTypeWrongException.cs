/*
 * Exception that records which kind of gallery type mismatch occurred and which gallery data file
 * caused it.
 */
using System;

namespace Common.Exceptions {
    public class GalleryTypeWrongException : Exception {
        public GalleryTypeWrongType WrongType{ get; set; }
        public String GalleryDataFileName { get; set; }

        /// <summary>
        /// The message goes to the base Exception; both extra values are stored unchecked.
        /// </summary>
        public GalleryTypeWrongException(GalleryTypeWrongType wrongType, string galleryDataFileName, string message) : base(message) {
            WrongType = wrongType;
            GalleryDataFileName = galleryDataFileName;
        }
    }
}
