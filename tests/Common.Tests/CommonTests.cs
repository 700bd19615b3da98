/*
 * Checks two library pieces on this host: that Consts.GetOSVersion gives the GetString(362) result
 * when the platform is Unix, and that a ClipboardItem keeps its name and diagram string through a
 * BinaryFormatter round trip.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Common.Clipboard;
using Xunit;

namespace Common.Tests
{
    public class CommonTests
    {
        [Fact]
        public void OsVersionOfThisPlatformIsTheDefaultBranch()
        {
            // Mono on Linux reports Unix, which none of the Windows cases take.
            Assert.Equal(PlatformID.Unix, Environment.OSVersion.Platform);
            Assert.Equal(ResourceStrings.ResourceStrings.GetString(362), Consts.GetOSVersion());
        }

        [Fact]
        public void ClipboardItemComesBackThroughBinaryFormatter()
        {
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, new ClipboardItem("shape", "<Diagram />"));
            // Both formatters use one stream, so it is rewound to 0; otherwise Deserialize would
            // start reading at the end.
            stream.Position = 0;
            ClipboardItem item = (ClipboardItem)new BinaryFormatter().Deserialize(stream);
            Assert.Equal("shape", item.Name);
            Assert.Equal("<Diagram />", item.DiagramString);
        }
    }
}
