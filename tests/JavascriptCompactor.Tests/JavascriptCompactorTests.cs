/*
 * xUnit tests that write JavaScript sources into a temporary folder, compact them, and compare the
 * saved output exactly. They cover removal of comments and blanks, strings and regular
 * expressions, which line breaks are kept or joined, malformed input, and progress values across a
 * reset. They also cover the order of generated names and the form's output per file. Each
 * instance creates its folder in the constructor and deletes it recursively in Dispose.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

// JavascriptCompactor.count is static and shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JavascriptCompactor.Tests
{
	public class JavascriptCompactorTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets a fresh random folder.
		/// </summary>
		protected string		dir		= Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public JavascriptCompactorTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		protected string Write(string name, string text)
		{
			string fileName = Path.Combine(dir, name);
			File.WriteAllText(fileName, text);
			return fileName;
		}

		// Compacts one source the way the program does and returns what SaveFile wrote.
		protected string Compact(string source)
		{
			JavascriptCompactor jc = new JavascriptCompactor(new ProgressBar(), new ProgressBar());
			// Count is static and carries over from earlier tests, so it is zeroed here as
			// CompactFiles does.
			JavascriptCompactor.count = 0;
			jc.AddFile(Write("in.js", source));
			jc.Compact();
			jc.SaveFile(Path.Combine(dir, "out.js"));
			return File.ReadAllText(Path.Combine(dir, "out.js"));
		}

		[Fact]
		public void CommentsAndBlanks()
		{
			Assert.Equal("var x=1;\n", Compact("var \t x = 1; // note\n"));
			// The block comment between tokens leaves a single space behind. A comment marker and
			// an escaped quote inside the string stay as they are.
			Assert.Equal("s=\"a // b \\\" c\" +t\n", Compact("s = \"a // b \\\" c\" /* note */ + t\n"));
			Assert.Equal("s='a /* b \\' c'\n", Compact("s = 'a /* b \\' c'\n"));
			// An escaped backslash before the closing quote still lets the string close there. The
			// double space inside the string survives.
			Assert.Equal("p=\"C:\\\\\";q='a\\\\'+\"x  y\"\n", Compact("p = \"C:\\\\\"; q = 'a\\\\' + \"x  y\"\n"));
		}

		[Fact]
		public void LineBreaks()
		{
			// The break after + disappears and the one between c and f becomes a space. The breaks
			// inside the call and after its semicolon vanish.
			Assert.Equal("a=b+c f(x,y);var z\n", Compact("a = b +\n  c\nf(\n  x,\n  y);\nvar z\n"));
			// Breaks around braces go, and a semicolon appears between the final brace and d().
			Assert.Equal("if(a){b()}else{c()};d()\n", Compact("if (a) {\n  b()\n}\nelse {\n  c()\n}\nd()\n"));
			Assert.Equal("try{a()}catch(e){}finally{};do{}while(x)\n", Compact("try {\n  a()\n}\ncatch (e) {\n}\nfinally {\n}\ndo {\n}\nwhile (x)\n"));
			// Here each break between statements stays, including the one after if (a).
			Assert.Equal("a=\"x\"\nb=f()\nc=d[0]\nif(a)b()\n", Compact("a = \"x\"\nb = f()\nc = d[0]\nif (a)\n  b()\n"));
		}

		[Fact]
		public void RegularExpressionOrDivision()
		{
			// A slash after = opens a regular expression, so its spaces are kept.
			Assert.Equal("x=/ +x/g\n", Compact("x = / +x/g\n"));
			Assert.Equal("if(a)/ +x/.test(s)\n", Compact("if(a) / +x/.test(s)\n"));
			// A slash after a closing parenthesis also opens one, with or without the space before
			// the parenthesis.
			Assert.Equal("if(a)/ +x/.test(s)\n", Compact("if (a) / +x/.test(s)\n"));
			Assert.Equal("s.replace(/\\\\/g,\"/\");t=\"u  v\"\n", Compact("s.replace(/\\\\/g, \"/\"); t = \"u  v\"\n"));
			// After a number the slash is division, and its spaces are dropped.
			Assert.Equal("y=10/2\n", Compact("y = 10 / 2\n"));
		}

		[Fact]
		public void ErrorPaths()
		{
			// An unclosed quote runs through its line break, and another newline follows.
			Assert.Equal("s='abc\n\n", Compact("s = 'abc\n"));
			// A comment at the end of the file with no newline is dropped, but a newline is still
			// written.
			Assert.Equal("a=1\n", Compact("a = 1 // end"));
			Assert.Equal("f(a))\n", Compact("f(a))\n"));
		}

		[Fact]
		public void FilesAndProgressOverTwoRuns()
		{
			ProgressBar pb1 = new ProgressBar();
			ProgressBar pb2 = new ProgressBar();
			JavascriptCompactor jc = new JavascriptCompactor(pb1, pb2);
			string output = Write("out.js", "an older and longer file than the output");
			string b = Write("b.js", "x = 2\r\n!y\r\n");

			JavascriptCompactor.count = 0;
			pb2.Maximum = 200;
			jc.AddFile(Write("a.js", "var a = 1"));
			jc.AddFile(b);
			jc.Compact();
			jc.SaveFile(output);
			// Two files added before one Compact are saved together, with a space between them.
			// CRLF breaks come out as LF, and the longer old content is fully replaced.
			Assert.Equal("var a=1 x=2\n!y\n", File.ReadAllText(output));

			// After Reset only b is compacted, and the second bar stands 100 above the first.
			jc.Reset();
			jc.AddFile(b);
			jc.Compact();
			jc.SaveFile(output);
			Assert.Equal("x=2\n!y\n", File.ReadAllText(output));
			Assert.Equal(89, pb1.Value);
			Assert.Equal(189, pb2.Value);
		}

		[Fact]
		public void NameGeneratorSkipsNamesStartingWithADigit()
		{
			NameGenerator ng = new NameGenerator();

			// The sequence gives _ and then a. Fifty calls cover b to z and A to Y, so the next
			// gives Z and the one after gives _0; a digit appears only after the first character.
			Assert.Equal("_", ng.GetNext());
			Assert.Equal("a", ng.GetNext());
			for (int i = 0; i < 50; i++)
				ng.GetNext();
			Assert.Equal("Z", ng.GetNext());
			Assert.Equal("_0", ng.GetNext());
		}

		[Fact]
		public void MainFormCompactsEachFileIntoTheFolder()
		{
			string output = Path.Combine(dir, "out");
			Directory.CreateDirectory(output);

			// Each file comes out alone under its own name, so a's code does not appear in b's
			// output.
			new MainForm().CompactFiles(new string[]{Write("a.js", "var a = 1; // one\n"), Write("b.js", "b = a +\n  2\n")}, output);
			Assert.Equal("var a=1;\n", File.ReadAllText(Path.Combine(output, "a.js")));
			Assert.Equal("b=a+2\n", File.ReadAllText(Path.Combine(output, "b.js")));
		}
	}
}
