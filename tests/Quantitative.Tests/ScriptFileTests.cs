/*
 * Checks the reading of script headers, the lines starting with //! that hold a script XML element
 * with name, description, language, references and imports. A collection over a folder reads only
 * the .quant.script files. A single file can be parsed by its path. A malformed header makes the
 * whole folder load throw.
 */
using System.IO;
using System.Linq;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Xunit;

namespace Quantitative.Tests
{
    public class ScriptFileTests
    {
        [Fact]
        public void Collection_ReadsHeadersOfScriptFilesInFolder()
        {
            string dir = TestUtil.NewTempDir();
            File.WriteAllText(Path.Combine(dir, "peaks.quant.script"),
                "//! <script><name>Peaks</name><description>Lists peaks</description>\n" +
                "//! <language>CSharp</language><reference>System.dll</reference><import>System</import></script>\n" +
                "class A {}\n");
            // The .txt file has a header too but is not counted, because only .quant.script files
            // are read.
            File.WriteAllText(Path.Combine(dir, "other.txt"), "//! <script/>");
            using (ScriptFileCollection files = new ScriptFileCollection(dir))
            {
                files.Initialize();
                Assert.Equal(1, files.Count);
                ScriptFile f = files[0];
                Assert.Equal("Peaks", f.Name);
                Assert.Equal("Lists peaks", f.Description);
                Assert.Equal("CSharp", f.Language);
                Assert.Equal(new[] { "System.dll" }, f.GetReferences());
                Assert.Equal(new[] { "System" }, f.GetImports());
            }
        }

        [Fact]
        public void ParseByPath_WithoutANameOption_NamesTheScriptAfterItsFile()
        {
            string path = Path.Combine(TestUtil.NewTempDir(), "peaks.quant.script");
            File.WriteAllText(path, "//! <script><description>Lists peaks</description></script>\nclass A {}\n");
            ScriptFile f = ScriptFile.ParseOptions(path);
            // With no name element, the name is the file name without .quant.script, and PathName
            // keeps the full path.
            Assert.Equal("peaks", f.Name);
            Assert.Equal(path, f.PathName);
        }

        [Fact]
        public void Collection_OneBadHeaderAbortsTheLoad()
        {
            string dir = TestUtil.NewTempDir();
            File.WriteAllText(Path.Combine(dir, "bad.quant.script"), "//! <script><name>x</script>\n");
            using (ScriptFileCollection files = new ScriptFileCollection(dir))
            {
                // The name element is never closed, so the header is not well-formed XML, and
                // Initialize throws an XmlException or one derived from it.
                Assert.ThrowsAny<System.Xml.XmlException>(() => files.Initialize());
            }
        }
    }
}
