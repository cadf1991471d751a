/*
 * Runs Program.Main and cataloger against a small tree under t:/data and checks the catalog lines
 * that each run appends: a bracketed volume line, then full file paths. The constructor rebuilds
 * the tree before each test.
 */
using System.IO;
using Xunit;

namespace catNap {
	public class ProgramTests {
		private static readonly string aFile = Path.GetFullPath("t:/data/a.txt");
		private static readonly string bFile = Path.GetFullPath("t:/data/sub/b.log");

		public ProgramTests() {
			Directory.CreateDirectory("t:/data/sub");
			File.WriteAllText(aFile, "a");
			File.WriteAllText(bFile, "b");
		}

		[Fact]
		public void catalogsIntoPlainFile() {
			File.Delete("cat.txt");
			Assert.Equal(0, Program.Main(new[] { "t:/data", "cat.txt", "VOL" }));
			Assert.Equal(0, Program.Main(new[] { "t:/data", "cat.txt", "", "*.log" }));
			// Both runs append to the same file. The second run has an empty volume name, so its
			// block is expected to start with the path's root, <t:>, and the *.log mask keeps only
			// b.log.
			Assert.Equal(new[] { "<VOL>", aFile, bFile, "<t:>", bFile }, File.ReadAllLines("cat.txt"));
			var cataloger = new cataloger();
			cataloger.catalog("t:/data", "VOL");
			Assert.Throws<DirectoryNotFoundException>(() => cataloger.catalog("t:/none"));
			// Opening the working file exclusively shows that it still exists and that no handle
			// stays open after the failed catalog.
			new FileStream(cataloger.workingFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
			cataloger.catalog("t:/data", "V", "*.log");
			cataloger.appendTo("cat.txt");
			cataloger.deleteWorkingFile();
			// Skipping the five lines from the earlier runs shows that the working file held only
			// the last catalog call's block.
			Assert.Equal(new[] { "<V>", bFile }, File.ReadAllLines("cat.txt")[5..]);
		}

		[Fact]
		public void catalogsIntoGZipFile() {
			File.WriteAllLines("cat", new[] { "<OLDő>" });
			GZipper.compressFile("cat");
			Assert.Equal(0, Program.Main(new[] { "t:/data", "cat.gz", "VÖL" }));
			Assert.Equal(new[] { "<OLDő>", "<VÖL>", aFile, bFile }, File.ReadAllLines(GZipper.decompress("cat.gz")));
			Assert.Equal(new[] { "<OLDő>" }, File.ReadAllLines(GZipper.decompress("cat.gz.bak")));
		}

		[Fact]
		public void refusesWrongPath() {
			File.WriteAllText("bad.txt", "x");
			Assert.Equal(1, Program.Main(new[] { "data", "bad.txt" }));
			Assert.Equal(1, Program.Main(new[] { "t:/none", "bad.txt" }));
			Assert.Equal(1, Program.Main(new[] { "t:/data" }));
			Assert.Equal("x", File.ReadAllText("bad.txt"));
		}
	}
}
