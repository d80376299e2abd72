/*
 * Runs the converter end to end and checks pieces of the .tex it writes beside the .gra input. It
 * is run either as a separate mono process with command-line arguments, or in this process by
 * dropping a file on a DropForm. The constructor gives each test a fresh temporary folder as its
 * working directory, and Dispose restores the old directory and deletes the folder. Gra writes the
 * input, Drop or Start converts it, and Read loads the result. The expectations are substrings, so
 * each case checks only the part of the output it is about.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// 変換は作業フォルダに GraE.tmp を書くので、テストは一つずつ走らせる。
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gra2Eepic.Tests
{
    // OnDragDrop と OnDragEnter は protected なので、派生クラスから呼ぶ。
    public class DropForm : Form1
    {
        /// <summary>
        /// Hands the file to the form exactly as a real drop would, so the form's own drop handler
        /// does the conversion synchronously.
        /// </summary>
        public void Drop(string file) { OnDragDrop(Args(file)); }

        public DragDropEffects DragEffect(string file)
        {
            // The event args start with Effect set to None, so the returned value is whatever
            // OnDragEnter chose for this file name.
            var e = Args(file);
            OnDragEnter(e);
            return e.Effect;
        }

        static DragEventArgs Args(string file)
        {
            // The only data format offered is a file-drop list holding one path, with no key
            // state, at position 0,0, and with every effect allowed.
            return new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
        }
    }

    public class ConvertTests : IDisposable
    {
        /// <summary>
        /// With a 50% scale, this line is expected to come out as (500,-1000)(1501,-2001). The
        /// coordinates are halved, odd values end up rounded away from zero, and y changes sign.
        /// </summary>
        const string Line = "L,4,1000,2000,3001,4001";
        /// <summary>
        /// Captured before the constructor changes directory, so Dispose can go back to it.
        /// </summary>
        readonly string home = Directory.GetCurrentDirectory();
        /// <summary>
        /// xunit makes a new instance for every test, so each test gets its own randomly named
        /// folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ConvertTests()
        {
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(home);
            // Recursive delete, because the test leaves a.gra, the .tex output and possibly
            // scripts in the folder.
            Directory.Delete(dir, true);
        }

        string Gra(string body, string header = "%Ngraph GRAF")
        {
            string path = Path.Combine(dir, "a.gra");
            // The first line is the header the converter checks. The default is the newer "%Ngraph
            // GRAF" form; OldFormatConverts passes the older one.
            File.WriteAllText(path, header + "\n%Creator: test\n" + body + "\n");
            return path;
        }

        string Read(string name)
        {
            // Line endings are made uniform so the expected strings can use \n whatever the
            // platform writes.
            return File.ReadAllText(Path.Combine(dir, name)).Replace("\r\n", "\n");
        }

        // 拡大率の箱を scale (50 以外) にしてから、ファイルを窓に落とす。
        string Drop(string body, int scale = 100, string header = "%Ngraph GRAF")
        {
            using (var form = new DropForm())
            {
                // Single throws unless the form has exactly one NumericUpDown, so a second spin
                // box would break every drop test.
                form.Controls.OfType<NumericUpDown>().Single().Value = scale;
                form.Drop(Gra(body, header));
            }

            // A dropped a.gra is expected to produce a.tex in the same folder.
            return Read("a.tex");
        }

        // xunit は影コピーから読むので、元の場所 (CodeBase) の exe を動かす。
        Process Start(string args)
        {
            // The working directory is the test folder, so relative names such as "a.gra" in the
            // arguments resolve there. Shell execute is off so mono is started directly.
            var info = new ProcessStartInfo("mono", "\"" + new Uri(typeof(Form1).Assembly.CodeBase).LocalPath + "\" " + args) { WorkingDirectory = dir, UseShellExecute = false };
            return Process.Start(info);
        }

        [Fact]
        public void CommandLineWritesTexBesideInputAndExits()
        {
            using (var p = Start("\"" + Gra(Line) + "\" -50"))
            {
                // WaitForExit returns false after a minute, which turns a program still waiting on
                // its window into a failure instead of a hang.
                Assert.True(p.WaitForExit(60000));
            }

            string tex = Read("a.tex");
            // "-50" sets the scale to 50%, and the picture below is the Line constant at half
            // size.
            Assert.Contains("% Reduction scale = 50%\n", tex);
            Assert.Contains("\\begin{picture}(1001,1001)(500,-2001)\n", tex);
            Assert.Contains("% lines\n\\path(500,-1000)(1501,-2001)\n%\n\\end{picture}%", tex);
        }

        [Theory]
        [InlineData("a.gra", "a.tex", "100")]
        [InlineData("a.gra -o b.tex", "b.tex", "100")]
        [InlineData("{0} -ob.tex -50", "b.tex", "50")]
        [InlineData("{0} -150", "a.tex", "100")]
        [InlineData("{0} -3", "a.tex", "5")]
        [InlineData("{0} -dotdashed -20", "a.tex", "20")]
        [InlineData("-abc {0} -20", "a.tex", "20")]
        public void CommandLineOptions(string args, string tex, string scale)
        {
            // {0} is replaced by the quoted absolute path of a fresh a.gra. Rows without it pass a
            // name relative to the test folder.
            using (var p = Start(string.Format(args, "\"" + Gra(Line) + "\"")))
            {
                Assert.True(p.WaitForExit(60000));
            }

            // Expected scales: no option gives 100. "-150" also gives 100, "-3" gives 5, an
            // unrecognised word is skipped, and an option before the file name still applies.
            Assert.Contains("% Reduction scale = " + scale + "%\n", Read(tex));
        }

        [Fact]
        public void DropConvertsAtTheScaleBoxValue()
        {
            // At 25%, the Line constant is expected as (250,-500)(750,-1000), a quarter of each
            // coordinate with y negated.
            string tex = Drop(Line, 25);
            Assert.Contains("% Reduction scale = 25%\n", tex);
            Assert.Contains("\\begin{picture}(500,500)(250,-1000)\n", tex);
            Assert.Contains("% lines\n\\path(250,-500)(750,-1000)\n", tex);
            using (var form = new DropForm())
            {
                // Upper-case ".GRA" is accepted, so the extension check is expected to ignore
                // case; any other extension refuses the drop.
                Assert.Equal(DragDropEffects.Copy, form.DragEffect("x.GRA"));
                Assert.Equal(DragDropEffects.None, form.DragEffect("x.txt"));
            }
        }

        [Fact]
        public void OldFormatConverts()
        {
            // The old header with an "A" record of dash lengths turns one 1000-long line into
            // three solid pieces.
            string tex = Drop("A,3,3,40,0,\nL,4,0,0,1000,0,\nC,4,1000,1000,200,0,", 100, "%Ngraph GRA file");
            Assert.Contains("\\thicklines\n% lines\n\\path(0,0)(450,0)\n\\path(600,0)(750,0)\n\\path(900,0)(1000,0)\n% circles\n\\put(1000,-1000){\\circle{400}}\n%\n", tex);
        }

        // 見出しの違うファイルは、メッセージ ボックスを出して .tex を書かずに終わる。
        [Fact]
        public void NotGraShowsMessageBoxAndEnds()
        {
            File.WriteAllText(Path.Combine(dir, "n.gra"), "hello\n");
            // The script looks through the visible windows for the header-check title. It clicks
            // at the middle of the window, 70 pixels below its top, and exits 0 only if it found
            // that window.
            File.WriteAllText(Path.Combine(dir, "ok.sh"), "for w in $(xdotool search --onlyvisible --name '.*'); do\n" +
                "  if [ \"$(xdotool getwindowname $w)\" = ファイルのヘッダ確認 ]; then\n" +
                "    eval $(xdotool getwindowgeometry --shell $w); xdotool mousemove $((X + WIDTH / 2)) $((Y + 70)) click 1; exit 0\n" +
                "  fi\ndone\nexit 1\n");
            using (var p = Start("n.gra"))
            {
                bool clicked = false;
                // Polls every half second for at most 120 tries, about a minute. It stops early
                // once the click has worked or the process has already ended.
                for (int i = 0; i < 120 && !clicked && !p.HasExited; i++)
                {
                    System.Threading.Thread.Sleep(500);
                    using (var sh = Process.Start(new ProcessStartInfo("bash", "ok.sh") { WorkingDirectory = dir, UseShellExecute = false }))
                    {
                        sh.WaitForExit();
                        clicked = sh.ExitCode == 0;
                    }
                }

                Assert.True(clicked);
                Assert.True(p.WaitForExit(60000));
            }

            // A rejected header must leave no n.tex behind.
            Assert.False(File.Exists(Path.Combine(dir, "n.tex")));
        }

        // 点線・破線のパターン (DDPat) と、線の並びの終わりの印
        [Theory]
        [InlineData("A,5,0,60,0,0,0\nL,4,0,0,150,0", "\\Thicklines\n% Line Attribute: Solid Line\n% lines\n\\path(0,0)(150,0)\n%\n")]
        [InlineData("A,7,2,20,0,0,0,100,100\nL,4,0,0,150,0\nM,2,0,0", "\\thinlines\n% Line Attribute: Dotted or Dashed Line [100,100]\n% lines\n\\path(0,0)(100,0)\n\\path(140,0)(150,0)\n%\n")]
        [InlineData("A,7,2,20,0,0,0,100,100\nL,4,0,0,250,0\nL,4,250,0,250,20\nM,2,0,0", "% lines\n\\path(0,0)(100,0)\n\\path(200,0)(250,0)\n% lines\n(250,0)(250,-20)\n%\n")]
        public void LineAttributes(string body, string expected)
        {
            // An "A" record with a dash pattern splits a line into several \path pieces. The last
            // case shows a following line joining on from the previous end point.
            Assert.Contains(expected, Drop(body));
        }

        [Theory]
        [InlineData("A,5,0,20,0,0,0\nM,2,0,100\nN,2,0,-100\nT,2,0,300\nT,2,300,300\nM,2,0,0", "% Line Attribute: Solid Line\n\\path(0,0)(0,-300)\n\\path(0,-300)(300,-300)\n(300,-300)\n%\n")]
        [InlineData("A,7,2,20,0,0,0,100,100\nM,2,0,0\nT,2,150,0\nT,2,150,200\nM,2,0,0", "[100,100]\n\\path(0,0)(100,0)\n\\path(150,-50)(150,-150)\n\\path(150,-190)(150,-200)\n%\n")]
        public void Traces(string body, string expected)
        {
            // M moves to a point without drawing, and T draws a segment from the last point, with
            // y negated in the output as everywhere else.
            Assert.Contains(expected, Drop(body));
        }

        [Fact]
        public void ArrowsAfterLegendArrow()
        {
            string tex = Drop("A,5,0,20,0,0,0\n%0,-1,Legend(Arrow)\nL,4,0,0,600,0\nT,2,560,-20,\nT,2,600,0,\nT,2,560,20,\n%0,-1,Legend(String)\nL,4,0,100,200,100");
            // After a Legend(Arrow) marker, the three T points are drawn as a blackened arrowhead,
            // and the line is shortened to meet it at (573,0). The next legend marker returns to
            // plain lines.
            Assert.Contains("%0,-1,Legend(Arrow)\n% lines\n\\thinlines\n\\path(0,0)(573,0)\n\\shadingwithoutoutline\n\\blacken\\path(560,20)(600,0)(560,-20)(573,0)(560,20)\n\\outlinedshading\n%0,-1,Legend(String)\n% lines\n\\path(0,-100)(200,-100)\n", tex);
        }

        [Theory]
        [InlineData("B,5,0,0,400,200,0", "% boxes\n\\path(0,0)(0,-200)(400,-200)(400,0)(0,0)\n%\n")]
        [InlineData("G,4,255,0,0,255\nB,5,0,0,400,200,1", "% boxes\n\\shadingwithoutoutline%\\shade[0.9]\n\\shade[0.4]\\path(0,0)(0,-200)(400,-200)(400,0)(0,0)\n\\outlinedshading\n")]
        [InlineData("A,7,2,20,0,0,0,100,100\nB,5,0,0,300,100,0", "% boxes\n\\path(0,0)(0,-100)\n(0,-100)\n\\path(100,-100)(200,-100)\n\\path(290,-100)(300,-100)\n\\path(300,-100)(300,0)\n(300,0)\n\\path(200,0)(100,0)\n\\path(10,0)(0,0)\n%\n")]
        public void Boxes(string body, string expected)
        {
            // The last field of B turns filling on. Under a dash pattern, each side of the box is
            // dashed separately, and pieces are carried over at the corners.
            Assert.Contains(expected, Drop(body));
        }

        [Theory]
        [InlineData("C,7,1000,1000,200,200,0,36000,0", "% circles\n\\put(1000,-1000){\\circle{400}}\n%\n")]
        [InlineData("C,7,1000,1000,200,200,0,36000,1", "% circles\n\\shadingwithoutoutline\n\\put(1000,-1000){\\circle{400}}\n\\outlinedshading\n")]
        [InlineData("C,7,0,0,200,200,0,9000,0", "% arcs or dashlined circles\n\\put(0,0){\\arc{400}{4.712389}{6.283185}}\n%\n")]
        [InlineData("C,7,0,0,200,200,0,1000,1", "% arcs or dashlined circles\n\\shadingwithoutoutline\n\\path(197,35)(199,17)(200,0)(0,0)(197,35)\n\\outlinedshading\n")]
        [InlineData("C,7,0,0,400,200,0,36000,0", "% ellipses\n\\put(0,0){\\ellipse{800}{400}}\n%\n")]
        [InlineData("C,7,0,0,400,200,0,1000,0", "% elliptic arcs or dashlined ellipses\n\\path(394,35)(398,17)(400,0)\n%\n")]
        public void CirclesArcsAndEllipses(string body, string expected)
        {
            // Equal radii with a full 36000 sweep give a circle, a smaller sweep gives an arc, and
            // unequal radii give an ellipse. A filled partial arc comes out as a closed path
            // through the centre.
            Assert.Contains(expected, Drop(body));
        }

        [Theory]
        [InlineData("V,5,100,200,21000,29700,0\nP,2,0,0", "% points\n\\shadingwithoutoutline\n\\put(100,-200){\\circle*{20}}\n\\outlinedshading\n")]
        [InlineData("R,7,3,0,0,200,0,200,200", "% polygons\n\\path(0,0)(200,0)(200,-200)\n%\n")]
        [InlineData("D,8,3,1,0,0,200,0,200,200", "% polygons\n\\shadingwithoutoutline\n\\path(0,0)(200,0)(200,-200)\n\\outlinedshading\n")]
        [InlineData("A,7,2,20,0,0,0,100,100\nD,8,3,0,0,0,200,0,200,200", "% polygons\n\\path(0,0)(100,0)\n\\path(190,0)(200,0)\n\\path(200,0)(200,-100)\n\\path(200,-190)(200,-200)\n%\n")]
        public void PointsRectanglesAndPolygons(string body, string expected)
        {
            // P draws a small filled dot at the point set by V, while R and D draw a polygon from
            // a count followed by x,y pairs. D's extra field turns filling on.
            Assert.Contains(expected, Drop(body));
        }

        // 色から網掛けへ (G は色、O は塗りつぶしの色番号)
        [Theory]
        [InlineData("G,4,0,0,0,255", "% Color (R, G, B) = (0, 0, 0)\n%}{\\color[rgb]{0,0,0}%\n% boxes\n\\shadingwithoutoutline\n\\blacken\\path")]
        [InlineData("G,4,255,255,255,255", "{1,1,1}%\n% boxes\n\\shadingwithoutoutline\n\\whiten\\path")]
        [InlineData("G,4,0,0,255,255", "{0,0,1}%\n% boxes\n\\shadingwithoutoutline%\\shade[0.9]\n\\shade[0.1]\\path")]
        [InlineData("G,4,128,128,0,255", "{0.5,0.5,0}%\n% boxes\n\\shadingwithoutoutline%\\shade[0.9]\n\\shade[0.4]\\path")]
        [InlineData("O,1,5", "% boxes\n\\shadingwithoutoutline\n\\shade[0.2]\\path")]
        public void ColourToShade(string colour, string expected)
        {
            // Each colour is drawn as a filled 200 by 100 box, so only the shading command before
            // the shared path varies. For example, 128,128,0 is written as {0.5,0.5,0}.
            Assert.Contains(expected + "(0,0)(0,-100)(200,-100)(200,0)(0,0)\n", Drop(colour + "\nB,5,0,0,200,100,1"));
        }

        [Theory]
        [InlineData("M,2,100,200\nFTimesBold\nH,3,2000,0,0\nSHello", "% strings\n\\put(100,-200){\\huge \\textbf{Hello}}\n")]
        [InlineData("FTimesItalic\nH,3,1000,0,0\nSab", "\\put(0,0){\\normalsize \\textit{ab}}\n")]
        [InlineData("FHelveticaBoldOblique\nH,3,600,0,0\nSab", "\\put(0,0){\\tiny \\textit{\\textbf{ab}}}\n")]
        [InlineData("FMincho\nH,3,1200,0,0\nKab", "\\put(0,0){\\large ab}\n")]
        [InlineData("M,2,1000,1000\nFTimes\nH,3,1000,0,9000\nSAB", "% strings\n% \\put(1000,-1000){\\begin{rotate}{90} \\normalsize AB\\end{rotate}}\n\\put(759,-1000){\\normalsize \\rotatebox[origin=l]{90}{AB}}\n")]
        public void FontsAndSizes(string body, string expected)
        {
            // The F font name picks \textbf or \textit, H's first field picks the LaTeX size, and
            // H's last field of 9000 shows up as a 90-degree rotatebox.
            Assert.Contains(expected, Drop(body));
        }

        // 文字列のエスケープ (LTXstrR と \ の並び)
        [Theory]
        [InlineData(@"S a^b", @"~a{\tt\symbol{'136}}b")]
        [InlineData(@"S%&$#_{}", @"\%\&\$\#{\tt \_}\{\}")]
        [InlineData(@"S<>|~@", @"$<$$>$$|${\tt\symbol{'176}}{\tt @}")]
        [InlineData(@"Sa-b c", @"a$-$b c")]
        [InlineData(@"S\b\&\\", @"{\kern-1.3ex}$\backslash$")]
        [InlineData(@"S\xA3\x41\x7E", @"\pounds A{\tt\symbol{'176}}")]
        [InlineData(@"Sx\", @"x{\leavevmode\tt\rlap=Y}")]
        public void StringEscapes(string line, string expected)
        {
            // Characters special to TeX are escaped or shown through \symbol. Backslash sequences
            // such as \x with two hex digits are read as character codes.
            Assert.Contains("\\put(0,0){\\normalsize " + expected + "}\n", Drop(line));
        }

        [Theory]
        [InlineData("FSymbol\nSaB$", "% Symbol font is selected, but the string is simply inserted between two $'s\n% strings\n\\put(0,0){\\normalsize $\\alpha \\mbox{B}\\exists $}\n")]
        [InlineData("FSymbol\nS_~\\x41", "\\put(0,0){\\normalsize $\\mbox{\\tt\\_}\\sim A$}\n")]
        [InlineData("FSymbol\nS\\xE6\\x27\\\\", "\\put(0,0){\\normalsize $\\mbox{\\fontGRAMath \\symbol{'060}}\\ni \\mbox{\\setbox0 \\hbox{$\\cdot$}\\raise-0.2em \\copy0 \\raise0.2em \\copy0 \\raise-0.2em \\box0}$}\n")]
        [InlineData("FSymbol\nS\\xE6", "\\font\\fontGRAMath=cmex10 scaled \\magstep0\n\\unitlength=0.01mm\n")]
        public void SymbolFont(string body, string expected)
        {
            // With the Symbol font the string is put in math mode, where letters map to math
            // symbols and \mbox wraps the rest. Using a cmex character also makes the preamble
            // declare \fontGRAMath.
            Assert.Contains(expected, Drop(body));
        }

        [Theory]
        [InlineData("%abc", "\n%abc\n%\n")]
        [InlineData("Z,2,5,6", "\n%(?):Z,2,5,6\n%\n")]
        public void CommentsAndUnknownCommands(string line, string expected)
        {
            // Lines starting with % are copied through unchanged, and an unknown command letter is
            // kept as a comment prefixed with %(?):.
            Assert.Contains(expected, Drop(line));
        }
    }
}
