/*
 * Checks the ordering of gallery index records and the two GalleryShapeHelper readers. One reader
 * pulls path data out of Metro Studio XAML; the other returns a file's bytes as base64. Each test
 * deletes its temporary file at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Gallery;
using Xunit;

namespace Common.Tests
{
    public class GalleryTests
    {
        [Fact]
        public void IndexRecordsSortByIndex()
        {
            List<FileIndexInfo> files = new List<FileIndexInfo> { new FileIndexInfo(3, "c"), new FileIndexInfo(1, "a"), new FileIndexInfo(2, "b") };
            // Sort uses the records' comparison by index, so 3, 1, 2 becomes 1, 2, 3 and the names
            // read a, b, c.
            files.Sort();
            Assert.Equal(new[] { "a", "b", "c" }, files.Select(f => f.Filename));
            List<ShapeIndexInfo> shapes = new List<ShapeIndexInfo> { new ShapeIndexInfo(2, "", "b", ""), new ShapeIndexInfo(1, "", "a", "") };
            shapes.Sort();
            Assert.Equal(new[] { "a", "b" }, shapes.Select(s => s.NameEn));
            // Comparing either record type with a string gives -1 instead of throwing.
            Assert.Equal(-1, files[0].CompareTo("a"));
            Assert.Equal(-1, shapes[0].CompareTo("a"));
        }

        [Fact]
        public void MetroStudioXamlGivesPathDataOrNull()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<Viewbox><GeometryGroup><Path Data=\" M0,0 L10,10 \" /></GeometryGroup></Viewbox>");
            // The Data attribute is returned with its surrounding spaces trimmed.
            Assert.Equal("M0,0 L10,10", GalleryShapeHelper.GetMetroStudioXamlShapeInfo(file));
            File.WriteAllText(file, "<Viewbox><Path Data=\"M0,0\" /></Viewbox>");
            // A Path that is not inside a GeometryGroup gives null.
            Assert.Null(GalleryShapeHelper.GetMetroStudioXamlShapeInfo(file));
            File.Delete(file);
        }

        [Fact]
        public void ImageShapeIsTheBase64OfTheFile()
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            // The bytes 1, 2, 3 encode to "AQID".
            Assert.Equal("AQID", GalleryShapeHelper.GetImageShapeInfo(file));
            File.Delete(file);
            // Once the file is gone, the reader throws a plain Exception whose message names the
            // file.
            Exception ex = Assert.Throws<Exception>(() => GalleryShapeHelper.GetImageShapeInfo(file));
            Assert.Contains(file, ex.Message);
        }
    }
}
