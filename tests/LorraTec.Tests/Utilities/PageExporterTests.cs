using LorraTec.Utilities;
using Xunit;

namespace LorraTec.Tests.Utilities
{
    public class PageExporterTests
    {
        [Fact]
        public void ToRtfEscapesControlCharactersAndWritesUnicodeAsSignedCodes()
        {
            // "کتاب {a\b}" then a line break and a character above 0x7FFF.
            var text = "\u06A9\u062A\u0627\u0628 {a\\b}\r\n\uFDF2";

            Assert.Equal(@"\u1705?\u1578?\u1575?\u1576? \{a\\b\}\par \u-526?", PageExporter.ToRtf(text));
        }
    }
}
