/*
 * Converts an Ngraph GRA drawing file into a LaTeX picture environment, either for a file named on
 * the command line (after which the program exits) or for a .gra file dropped onto the window.
 * DoIt checks the header and feeds each record line to Convert, which splits off the one-letter
 * code and the numeric fields into the shared no array and then calls a state routine (attributes,
 * colour, font, current point) or a drawing routine. Drawing routines scale by rscale, shift by
 * the clipping origin, negate y, write TeX lines to a temporary file and widen the bounding box
 * through MaxMin. Dashed outlines go through DDPat and DDPatClear, which carry the dash position
 * from one segment to the next in dd, idd and ddcont. Once every record is read the bounding box
 * is known, so DoIt writes the header and \begin{picture} to the .tex file, copies the temporary
 * body after it and deletes the temporary file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace Gra2Eepic
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// OrdinaryV and Stardate go into every tooltip and into the comment header of each
        /// generated .tex file.
        /// </summary>
        public const string OrdinaryV = "1.3.2";
        public const string Stardate = "[-27]1125.72";
        /// <summary>
        /// Ptmm and epitch enter only StringSet's width estimate; Ptmm also enters its height
        /// estimate.
        /// </summary>
        public const float Ptmm = 0.3515f;
        public const int jpitch = 915;
        public const int epitch = 455;
        /// <summary>
        /// Height factors for StringSet: eheight is used for "S" string records and jheight for "K"
        /// records.
        /// </summary>
        public float jheight = 0.77088f;
        public float eheight = 0.68611f;
        /// <summary>
        /// One reader and one writer are shared by every routine; DoIt swaps both mid-run, first
        /// reading the GRA file into the temp file and then reading the temp file into the .tex
        /// file.
        /// </summary>
        public TextReader tr;
        public TextWriter tw;
        /// <summary>
        /// Full path of the .tex output, set by Form1_Load or Form1_DragDrop before DoIt runs.
        /// </summary>
        public string LaTeXFile;
        /// <summary>
        /// Directory of the temporary file GraE.tmp, taken from the working directory when the form
        /// loads and always ending in a backslash.
        /// </summary>
        public string ProgramPath;
        /// <summary>
        /// Directory used to place a bare output file name in command-line mode; it follows the
        /// input file's directory.
        /// </summary>
        public string CurrentPath;
        /// <summary>
        /// Bounding box of everything drawn, in output units (0.01 mm), filled by MaxMin and used
        /// for the \begin{picture} size and offset.
        /// </summary>
        public int xmin, xmax, ymin, ymax;
        /// <summary>
        /// cox/coy is the clipping origin from "V" records, added to every x and subtracted from
        /// every negated y; cx/cy is the current point for traces and strings, kept scaled but
        /// without the origin; lastxs..lastye is the last segment drawn, used for the end cap when
        /// a line or trace run ends.
        /// </summary>
        public int cox, coy, cx, cy, lastxs, lastys, lastxe, lastye;
        /// <summary>
        /// Scale factor applied to every coordinate and dash length: 0.5 by default, taken from the
        /// spinner or a -NN option, and kept between 0.05 and 1.0 on the command line.
        /// </summary>
        public float rscale;
        /// <summary>
        /// Count of numeric fields in the current record, parsed by Convert.
        /// </summary>
        public int item;
        /// <summary>
        /// Text part of the current record: the font name for "F", the string for "S"/"K", or the
        /// trailing text after the numbers for other codes.
        /// </summary>
        public string comstring;
        /// <summary>
        /// Numeric fields of the current record, indexed from 1 (no[0] is never used); drawing
        /// routines overwrite entries in place with their scaled values.
        /// </summary>
        public int[] no = new int[2049];
        /// <summary>
        /// Index into BThick: 0, 1 or 2, chosen by Attribute from the record's width field.
        /// </summary>
        public int thick;
        /// <summary>
        /// Line width used by DDPat's end-cap rules, 20 × 2^thick (20, 40 or 80).
        /// </summary>
        public float thickness;
        /// <summary>
        /// TeX width commands indexed by thick; each Attribute record writes one of them.
        /// </summary>
        public string[] BThick = { @"\thinlines", @"\thicklines", @"\Thicklines" };
        /// <summary>
        /// True while the last colour was pure black or pure white; filled shapes then omit the
        /// commented shade hint.
        /// </summary>
        public bool MonoChrome;
        /// <summary>
        /// Index into ShadeP, set by FillColor and overwritten by SetColor, whichever record came
        /// last.
        /// </summary>
        public int shade;
        /// <summary>
        /// Fill prefixes put before \path, \circle or \ellipse; entry 0 is empty, so such a shape
        /// gets no fill prefix.
        /// </summary>
        public string[] ShadeP = { "", @"\shade[0.1]", @"\shade[0.2]", @"\shade[0.4]", @"\blacken", @"\whiten" };
        public int ltype;
        public string[,] LineP = { { @"\path", @"\dottedline{60}", @"\dashline[40]{130.0}", @"\dashline[30]{250.0}", @"\dashline[30]{250.0}", @"\dashline[30]{250.0}", @"\dashline[30]{250.0}" }, { @"\path", @"\dottedline{80}", @"\dashline[80]{170.0}", @"\dashline[40]{280.0}", @"\dashline[40]{280.0}", @"\dashline[40]{280.0}", @"\dashline[40]{280.0}" }, { @"\path", @"\dottedline{100}", @"\dashline[100]{155.0}", @"\dashline[60]{300.0}", @"\dashline[60]{300.0}", @"\dashline[60]{300.0}", @"\dashline[60]{300.0}" } };

        public string[,] LineQ = { { @"\path", @"\dottedline{60}", @"\dashline[40]{130.0}", @"\dashline[30]{250.0}", @"\DashLine[0.15 0.03 0.03 0.03]", @"\DashLine[0.15 0.03 0.03 0.03 0.03 0.03]", @"\DashLine[0.15 0.03 0.15 0.03 0.03 0.03]" }, { @"\path", @"\dottedline{80}", @"\dashline[80]{170.0}", @"\dashline[40]{280.0}", @"\DashLine[0.15 0.03 0.03 0.03]", @"\DashLine[0.15 0.03 0.03 0.03 0.03 0.03]", @"\DashLine[0.15 0.03 0.15 0.03 0.03 0.03]" }, { @"\path", @"\dottedline{100}", @"\dashline[100]{155.0}", @"\dashline[60]{300.0}", @"\DashLine[0.15 0.03 0.03 0.03]", @"\DashLine[0.15 0.03 0.03 0.03 0.03 0.03]", @"\DashLine[0.15 0.03 0.15 0.03 0.03 0.03]" } };

        /// <summary>
        /// When true, an old-format attribute with line type 3 is promoted to type 4 with a
        /// four-element dash pattern.
        /// </summary>
        public bool dotdash;
        public int lcolor;
        /// <summary>
        /// Dash patterns for old-format line types, one row per type; columns 1..ddlast hold
        /// element lengths before scaling, and column 0 is never read.
        /// </summary>
        public int[,] ddOld = { { 0, 0, 0, 0, 0 }, { 0, 100, 100, 0, 0 }, { 0, 150, 150, 0, 0 }, { 0, 450, 150, 0, 0 }, { 0, 450, 150, 150, 150 } };
        /// <summary>
        /// Remaining length of each pattern element in the current pass; DDPat counts it down as
        /// segments use it.
        /// </summary>
        public int[] dd = new int[13];
        /// <summary>
        /// Full scaled length of each element; DDPatClear copies it back into dd whenever the
        /// pattern wraps.
        /// </summary>
        public int[] ddo = new int[13];
        /// <summary>
        /// ddlast is the number of pattern elements; idd is the element in use, where odd values
        /// draw and even values are gaps.
        /// </summary>
        public int ddlast, idd;
        /// <summary>
        /// True while a \path command is open, so DDPat writes the next coordinates as a
        /// continuation instead of starting a new \path.
        /// </summary>
        public bool ddcont;
        /// <summary>
        /// Set while consecutive "T" or "L" records form one run; Convert clears them on the first
        /// other record and draws the end cap.
        /// </summary>
        public bool modeTrace, modeLine;
        /// <summary>
        /// Index into SCharP/ECharP: 0 plain, 1 bold, 2 italic, 3 bold italic, 4 symbol (math
        /// mode).
        /// </summary>
        public int chrtype;
        /// <summary>
        /// Opening text for each chrtype; ECharP at the same index closes it.
        /// </summary>
        public string[] SCharP = { "", @"\textbf{", @"\textit{", @"\textit{\textbf{", "$" };
        public string[] ECharP = { "", "}", "}", "}}", "$" };
        /// <summary>
        /// Index into CharSize, 0..9; StringSet also uses 6 + chrsize as its size factor.
        /// </summary>
        public int chrsize;
        public string[] CharSize = { @"\tiny ", @"\scriptsize ", @"\footnotesize ", @"\small ", @"\normalsize ", @"\large ", @"\Large ", @"\LARGE ", @"\huge ", @"\Huge " };
        /// <summary>
        /// Vertical marks any rotated string; Arrow is switched by legend comments in "%" records
        /// and makes Lines read an arrow head; NewN is true for the "%Ngraph GRAF" header format.
        /// </summary>
        public bool Vertical, Arrow, NewN;
        /// <summary>
        /// String angle in degrees, from FontMetric or 90 for old-format vertical fonts.
        /// </summary>
        public float fontangle;
        /// <summary>
        /// True until SpecialC meets the first non-space character, so leading spaces become ~ and
        /// are not dropped by TeX.
        /// </summary>
        public bool headspace;
        /// <summary>
        /// Slash-terminated lists of font names that FontSelect searches to choose chrtype for
        /// new-format files.
        /// </summary>
        public string fontB = "TimesBold/HelveticaBold/CourierBold/TimB/HelvB/CourB/";
        public string fontI = "TimesItalic/HelveticaOblique/HelveticaItalic/CourierOblique/CourierItalic/TimI/HelvO/HelvI/CourO/CourI/";
        public string fontBI = "TimesBoldItalic/HelveticaBoldOblique/HelveticaBoldItalic/CourierBoldOblique/CourierBoldItalic/TimBI/HelvBO/HelvBI/CourBO/CourBI/";
        public string fontM = "Mincho/Min/";
        public string fontG = "Gothic/Goth/";
        public string fontSY = "Symbol/SymbolItalic/Sym/SymI/";
        /// <summary>
        /// Symbol-font replacements for A..Z, indexed by character code minus 65; LG does the same
        /// for a..z with code minus 97.
        /// </summary>
        public string[] UG = { @"\mbox{A}", @"\mbox{B}", @"\mbox{X}", @"\Delta ", @"\mbox{E}", @"\Phi ", @"\Gamma ", @"\mbox{H}", @"\mbox{I}", @"\vartheta ", @"\mbox{K}", @"\Lambda ", @"\mbox{M}", @"\mbox{N}", @"\mbox{O}", @"\Pi ", @"\Theta ", @"\mbox{P}", @"\Sigma ", @"\mbox{T}", @"\mbox{Y}", @"\varsigma ", @"\Omega ", @"\Xi ", @"\Psi ", @"\mbox{Z}" };
        public string[] LG = { @"\alpha ", @"\beta ", @"\chi ", @"\delta ", @"\varepsilon ", @"\phi ", @"\gamma ", @"\eta ", @"\iota ", @"\varphi ", @"\kappa ", @"\lambda ", @"\mu ", @"\nu ", "o", @"\pi ", @"\theta ", @"\rho ", @"\sigma ", @"\tau ", @"\upsilon ", @"\varpi ", @"\omega ", @"\xi ", @"\psi ", @"\zeta " };
        /// <summary>
        /// Replacements for \xHH escapes in non-symbol fonts, indexed by the code minus A0 hex.
        /// </summary>
        public string[] SpR = { @"~", @"<", @"c\kern-.7ex$|$", @"\pounds ", @"$\circ$\kern-1.3ex$\times$", @"{\leavevmode\tt\rlap=Y}", @"$|$", @"\S ", @"~\""~", @"$\copyright$", @"$^{\mbox{\scriptsize a}}$", @"$\ll$", @"$\neg$", @"-", @"\ooalign{\hfill\sc r\hfill\crcr$\bigcirc$}", @"$\overline{\mbox{\phantom{x}}}$", @"$^\circ$", @"$\pm$\mbox{}", @"$^{\mbox{\scriptsize 2}}$", @"$^{\mbox{\scriptsize 3}}$", @"${}'$", @"$\mu$", @"\P ", @"$\cdot$", @"\c{~}", @"$^{\mbox{\scriptsize 1}}$", @"$^{\mbox{\scriptsize 0}}$", @"$\gg$", @"$\raise.5ex\hbox{$\scriptstyle 1$}\kern-.1em /\kern-.15em\lower.25ex\hbox{$\scriptstyle 4$}$", @"$\raise.5ex\hbox{$\scriptstyle 1$}\kern-.1em /\kern-.15em\lower.25ex\hbox{$\scriptstyle 2$}$", @"$\raise.5ex\hbox{$\scriptstyle 3$}\kern-.1em /\kern-.15em\lower.25ex\hbox{$\scriptstyle 4$}$", @">", @"$\grave{\mbox{A}}$", @"$\acute{\mbox{A}}$", @"$\hat{\mbox{A}}$", @"$\tilde{\mbox{A}}$", @"$\ddot{\mbox{A}}$", @"$\AA$", @"$\AE$", @"\c{C}", @"$\grave{\mbox{E}}$", @"$\acute{\mbox{E}}$", @"$\hat{\mbox{E}}$", @"$\ddot{\mbox{E}}$", @"$\grave{\mbox{I}}$", @"$\acute{\mbox{I}}$", @"$\hat{\mbox{I}}$", @"$\ddot{\mbox{I}}$", @"{--\kern-.8ex D}", @"$\tilde{\mbox{N}}$", @"$\grave{\mbox{O}}$", @"$\acute{\mbox{O}}$", @"$\hat{\mbox{O}}$", @"$\tilde{\mbox{O}}$", @"$\ddot{\mbox{O}}$", @"$\times$", @"$\O$", @"$\grave{\mbox{U}}$", @"$\acute{\mbox{U}}$", @"$\hat{\mbox{U}}$", @"$\ddot{\mbox{U}}$", @"$\acute{\mbox{Y}}$", @"{I\kern-0.6ex p}", @"$\ss$", @"$\grave{\mbox{a}}$", @"$\acute{\mbox{a}}$", @"$\hat{\mbox{a}}$", @"$\tilde{\mbox{a}}$", @"$\ddot{\mbox{a}}$", @"$\aa$", @"$\ae$", @"\c{c}", @"$\grave{\mbox{e}}$", @"$\acute{\mbox{e}}$", @"$\hat{\mbox{e}}$", @"$\ddot{\mbox{e}}$", @"$\grave{\i}$", @"$\acute{\i}$", @"$\hat{\i}$", @"$\ddot{\i}$", @"{$\partial$\kern-.4ex$'$}", @"$\tilde{\mbox{n}}$", @"$\grave{\mbox{o}}$", @"$\acute{\mbox{o}}$", @"$\hat{\mbox{o}}$", @"$\tilde{\mbox{o}}$", @"$\ddot{\mbox{o}}$", @"$\div$", @"$\o$", @"$\grave{\mbox{u}}$", @"$\acute{\mbox{u}}$", @"$\hat{\mbox{u}}$", @"$\ddot{\mbox{u}}$", @"$\acute{\mbox{y}}$", @"{1\kern-0.8ex p}", @"$\ddot{\mbox{y}}$" };
        /// <summary>
        /// Replacements for \xHH escapes in the symbol font, indexed by the code minus A0 hex;
        /// entries using \fontGRAMath need the font that ExtraFont declares.
        /// </summary>
        public string[] SpS = { @"\mbox{~}", @"\Upsilon ", @"\prime ", @"\leq ", "/", @"\infty ", "f", @"\clubsuit ", @"\diamondsuit ", @"\heartsuit ", @"\spadesuit ", @"\leftrightarrow ", @"\leftarrow ", @"\uparrow ", @"\rightarrow ", @"\downarrow ", @"{}^\circ ", @"\pm ", "''", @"\geq ", @"\times ", @"\propto ", @"\partial ", @"\bullet ", @"\div ", @"\neq ", @"\equiv ", @"\approx ", @"\cdots ", "|", @"\mbox{--}", @"\hookleftarrow ", @"\aleph ", @"\Im ", @"\Re ", @"\wp ", @"\otimes ", @"\oplus ", @"\emptyset ", @"\cap ", @"\cup ", @"\supset ", @"\supseteq ", @"\mbox{$\subset$\kern-1ex$/$}", @"\subset ", @"\subseteq ", @"\in ", @"\mbox{$\in$\kern-1ex$/$}", @"\angle ", @"\nabla ", @"\mbox{\ooalign{\hfill\sc r\hfill\crcr$\bigcirc$}}", @"\copyright ", @"{}^{\mbox{\scriptsize\sc tm}}", @"\prod ", @"\surd ", @"\cdot ", @"\neg ", @"\vee ", @"\wedge ", @"\Leftrightarrow ", @"\Leftarrow ", @"\Uparrow ", @"\Rightarrow ", @"\Downarrow ", @"\Diamond ", @"\langle ", @"\mbox{\ooalign{\hfill\sc r\hfill\crcr$\bigcirc$}}", @"\copyright ", @"{}^{\mbox{\scriptsize\sc tm}}", @"\Sigma ", @"\mbox{\fontGRAMath \symbol{'060}}", @"\mbox{\fontGRAMath \symbol{'102}}", @"\mbox{\fontGRAMath \symbol{'100}}", @"\mbox{\fontGRAMath \symbol{'062}}", @"\mbox{\fontGRAMath \symbol{'102}}", @"\mbox{\fontGRAMath \symbol{'064}}", @"\mbox{\fontGRAMath \symbol{'070}}", @"\mbox{\fontGRAMath \symbol{'074}}", @"\mbox{\fontGRAMath \symbol{'072}}", @"\mbox{\fontGRAMath \symbol{'067}}", @"~", @"\rangle ", @"\int ", @"\mbox{\fontGRAMath \symbol{'070}}", @"\mbox{\fontGRAMath \symbol{'067}}", @"\mbox{\fontGRAMath \symbol{'073}}", @"\mbox{\fontGRAMath \symbol{'061}}", @"\mbox{\fontGRAMath \symbol{'103}}", @"\mbox{\fontGRAMath \symbol{'101}}", @"\mbox{\fontGRAMath \symbol{'063}}", @"\mbox{\fontGRAMath \symbol{'103}}", @"\mbox{\fontGRAMath \symbol{'065}}", @"\mbox{\fontGRAMath \symbol{'071}}", @"\mbox{\fontGRAMath \symbol{'075}}", @"\mbox{\fontGRAMath \symbol{'073}}", @"~" };
        /// <summary>
        /// Set by SpecialC when a symbol escape needs \fontGRAMath; DoIt then declares that font in
        /// the output header.
        /// </summary>
        public bool ExtraFont;

        /// <summary>
        /// The event handlers are attached before InitializeComponent, so they are already in place
        /// when the form loads.
        /// </summary>
        public Form1()
        {
            Load += new EventHandler(Form1_Load);
            DragDrop += new DragEventHandler(Form1_DragDrop);
            DragEnter += new DragEventHandler(Form1_DragEnter);
            InitializeComponent();
        }

        /// <summary>
        /// With any argument after the program name the conversion runs at once and the application
        /// ends; otherwise the form waits for a dropped file.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            string[] arg = Environment.GetCommandLineArgs();
            ToolTip1.SetToolTip(Label1, "Version: " + OrdinaryV + "; Stardate: " + Stardate);
            ToolTip1.SetToolTip(Label2, "Version: " + OrdinaryV + "; Stardate: " + Stardate);
            ToolTip1.SetToolTip(NumericUpDown1, "Version: " + OrdinaryV + "; Stardate: " + Stardate);
            ToolTip1.SetToolTip(CheckBox1, "Version: " + OrdinaryV + "; Stardate: " + Stardate);
            // The temp file lives in the working directory at start-up, not necessarily next to
            // the input or the output.
            ProgramPath = Directory.GetCurrentDirectory() + @"\";
            CurrentPath = ProgramPath;
            int i, j;
            string t, aa, ch;
            bool no;
            Top = 20;
            Left = 20;
            // 0.5 matches the spinner's initial 50%; command-line mode raises it to 1.0 unless a
            // -NN option sets a scale.
            rscale = 0.5f;
            dotdash = true;
            // UBound of the argument array is the number of arguments after the program path.
            if (Information.UBound(arg, 1) >= 1)
            {
                rscale = 1.0f;
                dotdash = true;
                no = true;
                LaTeXFile = "";
                t = "";
                // Arguments are read in order, and a later input name or scale replaces an earlier
                // one.
                for (i = 1; i <= Information.UBound(arg, 1); i++)
                {
                    // Any argument not starting with "-" is the input file; the last one given
                    // wins, and its directory becomes CurrentPath.
                    if (Strings.Mid(arg[i], 1, 1) != "-")
                    {
                        t = arg[i];
                        CurrentPath = Path.GetDirectoryName(Path.GetFullPath(t)) + @"\";
                    }
                    else if (Strings.Mid(arg[i], 1, 2) == @"-o")
                    {
                        // The output name is either the next argument ("-o name") or attached
                        // ("-oname").
                        if (Strings.Len(arg[i]) == 2)
                        {
                            // Skips the consumed file name so the loop does not treat it as an
                            // input file.
                            i = i + 1;
                            LaTeXFile = arg[i];
                        }
                        else
                        {
                            LaTeXFile = Strings.Mid(arg[i], 3);
                        }
                    }
                    else if (arg[i] == "-dotdashed")
                    {
                        dotdash = true;
                    }
                    else
                    {
                        // Any other option is a scale percentage only if every character after the
                        // dash is a digit 0–9; otherwise it is skipped.
                        aa = Strings.Mid(arg[i], 2);
                        for (j = 1; j <= Strings.Len(aa); j++)
                        {
                            ch = Strings.Mid(aa, j, 1);
                            if (Strings.AscW(ch) < 48 | Strings.AscW(ch) > 57)
                            {
                                no = false;
                                break;
                            }
                        }

                        // The flag is reset before skipping, so one bad option does not disqualify
                        // later ones.
                        if (!no)
                        {
                            no = true;
                            continue;
                        }

                        // For example, "-30" gives 0.3; "-250" gives 2.5, clamped to 1.0; "-2"
                        // gives 0.02, raised to 0.05.
                        rscale = (float)(Conversion.Val(aa) / 100.0);
                        if (rscale > 1.0d)
                        {
                            rscale = 1.0f;
                        }

                        if (rscale < 0.05d)
                        {
                            rscale = 0.05f;
                        }
                    }
                }

                // With no -o, the output goes next to the input with the same base name and .tex,
                // e.g. a\b\plot.gra becomes a\b\plot.tex.
                if (LaTeXFile == "")
                {
                    LaTeXFile = CurrentPath + Path.GetFileNameWithoutExtension(t) + ".tex";
                }
                else if ((Path.GetDirectoryName(LaTeXFile) ?? "") == "")
                {
                    // An -o name without a directory is placed in the input file's directory.
                    LaTeXFile = CurrentPath + LaTeXFile;
                }

                // Both streams use the system default ANSI encoding, which keeps Japanese text
                // readable by the same encoding on both sides.
                aa = ProgramPath + "GraE.tmp";
                tr = new StreamReader(t, System.Text.Encoding.Default);
                tw = new StreamWriter(aa, false, System.Text.Encoding.Default);
                // DoIt closes the streams itself on every path, then EndApp ends the process
                // without showing the form.
                DoIt();
                ProjectData.EndApp();
            }
        }

        /// <summary>
        /// Converts only the first dropped file; the output goes next to it with the same base name
        /// and extension .tex.
        /// </summary>
        private void Form1_DragDrop(object sender, DragEventArgs e)
        {
            object fs;
            string s;
            string aa;
            fs = e.Data.GetData(DataFormats.FileDrop);
            // The FileDrop data is an array of full paths; element 0 is taken.
            s = Conversions.ToString(((Array)fs).GetValue(0));
            LaTeXFile = Path.GetDirectoryName(s) + @"\" + Path.GetFileNameWithoutExtension(s) + ".tex";
            aa = ProgramPath + "GraE.tmp";
            tr = new StreamReader(s, System.Text.Encoding.Default);
            tw = new StreamWriter(aa, false, System.Text.Encoding.Default);
            // The finally closes the streams even if DoIt throws partway, so the temp and input
            // files are not left locked.
            try
            {
                DoIt();
            }
            finally
            {
                tw.Close();
                tr.Close();
            }
        }

        /// <summary>
        /// Only the first dragged file is checked; the copy cursor appears when its extension is
        /// .gra in any letter case.
        /// </summary>
        private void Form1_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                object fs = e.Data.GetData(DataFormats.FileDrop);
                if (Strings.LCase(Path.GetExtension(Conversions.ToString(((Array)fs).GetValue(0)))) == ".gra")
                {
                    e.Effect = DragDropEffects.Copy;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Widens the bounding box to include the point; called with the scaled, shifted and
        /// y-negated coordinates that were written.
        /// </summary>
        private void MaxMin(int x, int y)
        {
            if (x < xmin)
            {
                xmin = x;
            }

            if (x > xmax)
            {
                xmax = x;
            }

            if (y < ymin)
            {
                ymin = y;
            }

            if (y > ymax)
            {
                ymax = y;
            }
        }

        /// <summary>
        /// Formats an integer for TeX output without surrounding spaces.
        /// </summary>
        private string fno(int s)
        {
            return Strings.Trim(Conversions.ToString(s));
        }

        /// <summary>
        /// Scales a GRA coordinate and rounds halves upward: 1235 × 0.5 = 617.5 gives 618, while
        /// −1235 × 0.5 = −617.5 gives −617.
        /// </summary>
        private int fntr(int s, float t)
        {
            return (int)Math.Floor(s * t + 0.5d);
        }

        /// <summary>
        /// The spinner shows a percentage, with a minimum of 5 and steps of 10; 50 gives 0.5.
        /// </summary>
        private void NumericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            rscale = (float)(System.Convert.ToSingle(NumericUpDown1.Value) / 100.0);
        }

        /// <summary>
        /// Mirrors the check box into dotdash, which Attribute reads for old-format type-3 lines.
        /// </summary>
        private void CheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckBox1.Checked)
            {
                dotdash = true;
            }
            else
            {
                dotdash = false;
            }
        }

        /// <summary>
        /// Runs the two-pass conversion: the body goes to GraE.tmp while the bounding box is
        /// collected, then the header with the picture size is written to LaTeXFile and the body is
        /// copied after it.
        /// </summary>
        private void DoIt()
        {
            string s;
            // xmin starts high and xmax low so the first point sets both; ymin starts at 0 and
            // ymax at −21000, because written y values are negated GRA coordinates.
            xmin = 21000;
            xmax = 0;
            ymin = 0;
            ymax = -21000;
            cox = 0;
            coy = 0;
            cx = 0;
            cy = 0;
            // All drawing state is reset so each conversion starts with thin solid lines, no fill,
            // a plain normal-size font and no arrow mode.
            thick = 0;
            thickness = 0.0f;
            ltype = 0;
            lcolor = 0;
            shade = 0;
            modeTrace = false;
            modeLine = false;
            chrtype = 0;
            chrsize = 4;
            Vertical = false;
            Arrow = false;
            MonoChrome = true;
            ExtraFont = false;
            // First line decides the format: old files have "Ngraph GRA file" starting at the
            // second character, new files have exactly "%Ngraph GRAF".
            s = tr.ReadLine();
            if (Strings.Mid(s, 2, 15) == "Ngraph GRA file")
            {
                NewN = false;
            }
            else if (s == "%Ngraph GRAF")
            {
                NewN = true;
            }
            else
            {
                // On an unknown header both streams are closed and nothing is written to the .tex
                // file; the temp file stays behind.
                Interaction.MsgBox("これは Ngraph の GRA ファイルではありません。", MsgBoxStyle.Exclamation, "ファイルのヘッダ確認");
                tw.Close();
                tr.Close();
                return;
            }

            // The line after the header is read and discarded; conversion starts with the third
            // line.
            s = tr.ReadLine();
            s = tr.ReadLine();
            // ReadLine returns null at end of file, which ends the loop.
            while (s is object)
            {
                Convert(s);
                s = tr.ReadLine();
            }

            // The temp file must be closed before it is reopened for reading; then tr and tw are
            // reused for the second pass.
            tw.Close();
            tr.Close();
            s = ProgramPath + "GraE.tmp";
            tr = new StreamReader(s, System.Text.Encoding.Default);
            tw = new StreamWriter(LaTeXFile, false, System.Text.Encoding.Default);
            // Header comments record the version, the time and date of the run, the scale as a
            // percentage, and the picture size in millimetres (bounding-box units divided by 100).
            tw.WriteLine(@"% Output of Gra2Eepic [VB2010 Version " + OrdinaryV + "]");
            tw.WriteLine(@"%    at " + DateAndTime.TimeString + " on " + DateAndTime.DateString + ". VersionDate = " + Stardate + ".");
            tw.WriteLine(@"% Reduction scale = " + Conversions.ToString((int)Math.Round(rscale * 100.0d)) + "%");
            tw.WriteLine(@"% horizontal:" + Conversions.ToString((xmax - xmin) / 100.0d) + "mm");
            tw.WriteLine(@"% vertical:" + Conversions.ToString((ymax - ymin) / 100.0d) + "mm");
            // \fontGRAMath is declared only if some symbol escape in the file needed it.
            if (ExtraFont)
            {
                tw.WriteLine(@"\font\fontGRAMath=cmex10 scaled \magstep0");
            }

            // One picture unit is 0.01 mm, the unit every routine writes coordinates in.
            tw.WriteLine(@"\unitlength=0.01mm");
            // Size is the bounding box width and height, and the offset (xmin, ymin) shifts the
            // origin so the drawing starts at the picture's lower-left corner.
            tw.WriteLine(@"\begin{picture}(" + fno(xmax - xmin) + "," + fno(ymax - ymin) + ")(" + fno(xmin) + "," + fno(ymin) + ")");
            tw.WriteLine("%");
            // Copies the body unchanged from the temp file into the final file.
            s = tr.ReadLine();
            while (s is object)
            {
                tw.WriteLine(s);
                s = tr.ReadLine();
            }

            tw.WriteLine("%");
            tw.WriteLine(@"\end{picture}%");
            tw.Close();
            tr.Close();
            s = ProgramPath + "GraE.tmp";
            // The temp file is removed only after a successful run.
            File.Delete(s);
        }

        /// <summary>
        /// Parses one record and dispatches it by its first character; a run of "T" or "L" records
        /// is finished here, before the next record is handled.
        /// </summary>
        private void Convert(string s)
        {
            string t, a = default;
            int j, index, h;
            // The record code is the first character of the line.
            t = Strings.Left(s, 1);
            // Old files always carry numeric fields; in new files the font ("F") and string ("S",
            // "K") records are text only.
            if (!NewN || NewN && t != "F" && t != "S" && t != "K")
            {
                if (NewN)
                {
                    // New-format lines have no trailing comma, so one is added and the same parser
                    // and trailing-character strip work for both formats.
                    s = s + ",";
                }

                // Example "M,2,100,200,": j = 4 (comma after the count), a = "2", item = 2; then
                // no[1] = Val("100,2") = 100 and no[2] = Val("200,") = 200, because Val stops at
                // the comma.
                j = Strings.InStr(3, s, ",");
                a = Strings.Mid(s, 3, j - 3);
                // Drops the trailing comma and keeps everything after the count field as the
                // record text.
                comstring = Strings.Mid(Strings.Left(s, Strings.Len(s) - 1), j + 1);
                item = (int)Math.Round(Conversion.Val(a));
                if (item > 0)
                {
                    // Each pass takes the field after comma j, and the next comma found becomes
                    // the new j.
                    for (h = 1; h <= item; h++)
                    {
                        index = Strings.InStr(j + 1, s, ",");
                        no[h] = (int)Math.Round(Conversion.Val(Strings.Mid(s, j + 1, index - j + 1)));
                        j = index;
                    }
                }
            }
            else
            {
                // Text records keep everything after the code letter as comstring; no is left as
                // it was.
                comstring = Strings.Mid(s, 2);
            }

            // The first record that is not "T" ends a trace run; DDPat in mode 1 draws the end cap
            // at the last segment.
            if (t != "T" && modeTrace)
            {
                // End of a trace sequence
                modeTrace = false;
                DDPat(lastxs, lastys, lastxe, lastye, 1);
            }

            // Same end-of-run handling for a run of "L" line records.
            if (t != "L" && modeLine)
            {
                // End of a lines sequence
                modeLine = false;
                DDPat(lastxs, lastys, lastxe, lastye, 1);
            }

            switch (t)
            {
                case "V":
                    {
                        Clipping();
                        break;
                    }

                case "A":
                    {
                        Attribute(item);
                        break;
                    }

                case "G":
                    {
                        SetColor();
                        break;
                    }

                case "O":
                    {
                        FillColor();
                        break;
                    }

                case "M":
                    {
                        MoveCurrent();
                        break;
                    }

                case "N":
                    {
                        RelCurrent();
                        break;
                    }

                case "L":
                    {
                        // Only the first "L" of a run restarts the dash pattern, so the pattern
                        // flows across all the segments of the run.
                        if (modeLine == false)
                        {
                            modeLine = true;
                            if (ltype != 0)
                            {
                                // Setting idd to ddlast and calling DDPatClear wraps the pattern
                                // to element 1 with every length restored.
                                idd = ddlast;
                                DDPatClear();
                            }
                        }

                        Lines();
                        break;
                    }

                case "T":
                    {
                        // A trace run restarts the dash pattern in the same way as a line run.
                        if (modeTrace == false)
                        {
                            modeTrace = true;
                            if (ltype != 0)
                            {
                                idd = ddlast;
                                DDPatClear();
                            }
                        }

                        Trace();
                        break;
                    }

                case "C":
                    {
                        Circles();
                        break;
                    }

                case "B":
                    {
                        Boxes();
                        break;
                    }

                case "P":
                    {
                        Points();
                        break;
                    }

                case "R":
                    {
                        Rect();
                        break;
                    }

                case "D":
                    {
                        Polygons();
                        break;
                    }

                case "F":
                    {
                        FontSelect();
                        break;
                    }

                case "H":
                    {
                        FontMetric();
                        break;
                    }

                case "S":
                    {
                        StringSet(0);
                        break;
                    }

                case "K":
                    {
                        StringSet(1);
                        break;
                    }

                // GRA comment records are copied as TeX comments without the trailing comma;
                // legend markers also switch arrow mode on or off.
                case "%":
                    {
                        tw.WriteLine(Strings.Mid(s, 1, Strings.Len(s) - 1));
                        // Arrow stays on until a Legend(String) comment turns it off, so every "L"
                        // in between is drawn as an arrow.
                        if (Strings.InStr(s, @",-1,Legend(Arrow)") != 0)
                        {
                            Arrow = true;
                        }

                        if (Strings.InStr(s, @",-1,Legend(String)") != 0)
                        {
                            Arrow = false;
                        }

                        break;
                    }

                default:
                    {
                        // Unknown codes are kept as TeX comments showing the code, the count and
                        // the text, so nothing is silently lost.
                        tw.WriteLine(@"%(?):" + t + "," + a + "," + comstring);
                        break;
                    }
            }
        }

        /// <summary>
        /// The clipping origin is scaled once here and added to every later coordinate.
        /// </summary>
        private void Clipping()
        {
            cox = fntr(no[1], rscale);
            coy = fntr(no[2], rscale);
        }

        /// <summary>
        /// Sets the current point for following "T" and string records, scaled but without the
        /// clipping origin.
        /// </summary>
        private void MoveCurrent()
        {
            cx = fntr(no[1], rscale);
            cy = fntr(no[2], rscale);
        }

        /// <summary>
        /// Moves the current point by a scaled offset.
        /// </summary>
        private void RelCurrent()
        {
            cx = cx + fntr(no[1], rscale);
            cy = cy + fntr(no[2], rscale);
        }

        /// <summary>
        /// Sets line width, dash pattern and line type from an "A" record; the pattern is scaled
        /// now, so a later change of rscale does not affect it.
        /// </summary>
        private void Attribute(int item)
        {
            string b;
            int i;
            // Width field thresholds: below 30 thin, 30..59 thick, 60 and above the heaviest; for
            // example 45 gives thick = 1.
            if (no[2] < 30)
            {
                thick = 0;
            }
            else if (no[2] < 60)
            {
                thick = 1;
            }
            else
            {
                thick = 2;
            }

            // thick 0, 1, 2 gives thickness 20, 40, 80.
            thickness = (float)(20.0d * Math.Pow(2.0d, thick));
            // The width command takes effect for everything after it in the picture.
            tw.WriteLine(BThick[thick]);
            if (!NewN)
            {
                // Old format: no[1] is the line type, a row of ddOld, with two pattern elements by
                // default.
                ltype = no[1];
                ddlast = 2;
                if (dotdash && ltype == 3)
                {
                    ltype = 4;
                    ddlast = 4;
                }

                // Example: line type 2 with rscale 0.5 gives dd[1] = dd[2] = 75 (150 × 0.5).
                for (i = 1; i <= ddlast; i++)
                {
                    dd[i] = (int)Math.Round(ddOld[ltype, i] * rscale);
                    ddo[i] = dd[i];
                }

                lcolor = no[3];
            }
            else
            {
                // New format: no[1] counts the dash lengths, which follow from no[6]; zero lengths
                // mean a solid line.
                b = "[";
                ddlast = no[1];
                for (i = 1; i <= ddlast; i++)
                {
                    // Example: no[1] = 2, no[6] = 150, no[7] = 100 with rscale 0.5 gives dd = 75,
                    // 50 and the comment "Dotted or Dashed Line [75,50]".
                    dd[i] = (int)Math.Round(no[5 + i] * rscale);
                    ddo[i] = dd[i];
                    b = b + Conversions.ToString(dd[i]);
                    if (i != ddlast)
                    {
                        b = b + ",";
                    }
                    else
                    {
                        b = b + "]";
                    }
                }

                // No lengths leave b as "[", so the comment reports a solid line.
                if (b == "[")
                {
                    b = "Solid Line";
                }
                else
                {
                    b = "Dotted or Dashed Line " + b;
                }

                tw.WriteLine("% Line Attribute: " + b);
                ltype = no[1];
                // With enough fields the element count is turned into a line type; outside this
                // block ltype only matters as zero (solid) or non-zero (dashed).
                if (item > 5)
                {
                    switch (ltype)
                    {
                        case 4:
                            {
                                // ltype = 4 は Ngraph GRA ファイルの分類では dash-dot lines を指します。
                                ltype = 4;
                                break;
                            }

                        // Six elements: type 6 if the first and third raw lengths match, otherwise
                        // 5.
                        case 6:
                            {
                                if (no[6] == no[8])
                                {
                                    ltype = 6;
                                }
                                else
                                {
                                    ltype = 5;
                                }

                                break;
                            }

                        // Other non-zero counts: unequal first two lengths give 3, equal lengths
                        // below 120 give 1, otherwise 2; the raw unscaled values are compared.
                        default:
                            {
                                // ltype = 0 は solid lines を指しています。
                                if (ltype != 0)
                                {
                                    if (no[6] != no[7])
                                    {
                                        ltype = 3;
                                    }
                                    else if (no[6] < 120)
                                    {
                                        ltype = 1;
                                    }
                                    else
                                    {
                                        ltype = 2;
                                    }
                                }

                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Maps an "O" record's fill code to a ShadeP index; codes outside 0..7 leave shade at 0,
        /// so later fills get no fill prefix.
        /// </summary>
        private void FillColor()
        {
            shade = 0;
            switch (no[1])
            {
                case 1:
                case 3:
                    {
                        shade = 1;
                        break;
                    }

                case 2:
                case 5:
                    {
                        shade = 2;
                        break;
                    }

                case 4:
                case 6:
                    {
                        shade = 3;
                        break;
                    }

                case 0:
                    {
                        shade = 4;
                        break;
                    }

                case 7:
                    {
                        shade = 5;
                        break;
                    }
            }
        }

        /// <summary>
        /// Reduces a "G" colour to a fill shade and an lcolor code, and writes the colour as TeX
        /// comments.
        /// </summary>
        private void SetColor()
        {
            int R, G, B;
            // Both colour lines are TeX comments and do not change the drawing; the \color line is
            // a ready-made alternative.
            tw.WriteLine(@"% Color (R, G, B) = (" + Conversions.ToString(no[1]) + ", " + Conversions.ToString(no[2]) + ", " + Conversions.ToString(no[3]) + ")");
            // Each component becomes a fraction with two decimals: 255 / 2.55 = 100 gives 1, 128 /
            // 2.55 ≈ 50.2 gives 0.5.
            tw.WriteLine(@"%}{\color[rgb]{" + Conversions.ToString((int)Math.Round(no[1] / 2.55d) / 100.0d) + "," + Conversions.ToString((int)Math.Round(no[2] / 2.55d) / 100.0d) + "," + Conversions.ToString((int)Math.Round(no[3] / 2.55d) / 100.0d) + "}%");
            // Pure black or pure white counts as monochrome; any other colour makes filled shapes
            // add a commented shade hint.
            if (no[1] == 0 & no[2] == 0 & no[3] == 0)
            {
                // black
                MonoChrome = true;
            }
            else if (no[1] == 255 & no[2] == 255 & no[3] == 255)
            {
                // white
                MonoChrome = true;
            }
            else
            {
                MonoChrome = false;
            }

            // Each channel becomes 1 at 128 or more, giving eight colour classes.
            if (no[1] >= 128)
            {
                R = 1;
            }
            else
            {
                R = 0;
            }

            if (no[2] >= 128)
            {
                G = 1;
            }
            else
            {
                G = 0;
            }

            if (no[3] >= 128)
            {
                B = 1;
            }
            else
            {
                B = 0;
            }

            // Example (200, 50, 50) gives R = 1, G = 0, B = 0, the red case: shade 3 and lcolor 4;
            // this overrides any shade set by an earlier "O" record.
            if (R == 0)
            {
                if (G == 0)
                {
                    if (B == 0)
                    {
                        // black
                        shade = 4;
                        lcolor = 0;
                    }
                    else
                    {
                        // blue
                        shade = 1;
                        lcolor = 1;
                    }
                }
                else if (B == 0)
                {
                    // green
                    shade = 2;
                    lcolor = 2;
                }
                else
                {
                    // cyan
                    shade = 1;
                    lcolor = 3;
                }
            }
            // Red == 0
            else if (G == 0)
            {
                if (B == 0)
                {
                    // red
                    shade = 3;
                    lcolor = 4;
                }
                else
                {
                    // purple
                    shade = 2;
                    lcolor = 5;
                }
            }
            else if (B == 0)
            {
                // yellow
                shade = 3;
                lcolor = 6;
            }
            else
            {
                // white
                shade = 5;
                lcolor = 7;
            }
        }

        /// <summary>
        /// Draws one "L" record as a segment, or, in arrow mode, as a shaft plus a blackened head
        /// built from the next three input lines.
        /// </summary>
        private void Lines()
        {
            int i, j;
            string s;
            int[] vx = new int[5];
            int[] vy = new int[5];
            tw.WriteLine(@"% lines");
            if (!Arrow)
            {
                // The four endpoint values are scaled in place in no.
                i = 1;
                do
                {
                    no[i] = fntr(no[i], rscale);
                    i += 1;
                }
                while (i <= 4);
                // Solid lines are written directly; dashed ones go through DDPat so the pattern
                // continues from the previous segment.
                if (ltype == 0)
                {
                    // solid
                    s = @"\path";
                    s = s + "(" + fno(no[1] + cox) + "," + fno(0 - no[2] - coy) + ")";
                    s = s + "(" + fno(no[3] + cox) + "," + fno(0 - no[4] - coy) + ")";
                    tw.WriteLine(s);
                }
                else
                {
                    // dotted, dashed or dash-dot lines
                    DDPat(no[1] + cox, 0 - no[2] - coy, no[3] + cox, 0 - no[4] - coy, 0);
                }

                // Kept so Convert can draw the end cap on this segment when the run ends.
                lastxs = no[1] + cox;
                lastys = 0 - no[2] - coy;
                lastxe = no[3] + cox;
                lastye = 0 - no[4] - coy;
                MaxMin(no[1] + cox, 0 - no[2] - coy);
                MaxMin(no[3] + cox, 0 - no[4] - coy);
            }
            else
            {
                // Arrows
                vx[0] = no[1];
                // In arrow mode the "L" endpoints are the shaft start and end; no is left unscaled
                // here because vx and vy are scaled below.
                vy[0] = no[2];
                vx[1] = no[3];
                vy[1] = no[4];
                // The three following lines are read straight from the input, so Convert never
                // sees them; each skips its first four characters (code, comma, one-digit count,
                // comma) and takes the next two comma-separated numbers as a head vertex.
                s = tr.ReadLine();
                s = Strings.Mid(s, 5);
                vx[2] = (int)Math.Round(Conversion.Val(Strings.Mid(s, 1, Strings.InStr(s, ",") - 1)));
                s = Strings.Mid(s, Strings.InStr(s, ",") + 1);
                vy[2] = (int)Math.Round(Conversion.Val(Strings.Mid(s, 1, Strings.InStr(s, ",") - 1)));
                s = tr.ReadLine();
                s = Strings.Mid(s, 5);
                vx[3] = (int)Math.Round(Conversion.Val(Strings.Mid(s, 1, Strings.InStr(s, ",") - 1)));
                s = Strings.Mid(s, Strings.InStr(s, ",") + 1);
                vy[3] = (int)Math.Round(Conversion.Val(Strings.Mid(s, 1, Strings.InStr(s, ",") - 1)));
                s = tr.ReadLine();
                s = Strings.Mid(s, 5);
                vx[4] = (int)Math.Round(Conversion.Val(Strings.Mid(s, 1, Strings.InStr(s, ",") - 1)));
                s = Strings.Mid(s, Strings.InStr(s, ",") + 1);
                vy[4] = (int)Math.Round(Conversion.Val(Strings.Mid(s, 1, Strings.InStr(s, ",") - 1)));
                // All five points, the shaft ends and the three head vertices, are scaled
                // together.
                j = 0;
                do
                {
                    vx[j] = fntr(vx[j], rscale);
                    vy[j] = fntr(vy[j], rscale);
                    j += 1;
                }
                while (j <= 4);
                // The shaft end is replaced by the centroid of the three head vertices, e.g. x
                // 100, 120, 110 gives 110, so the shaft meets the head's inside.
                vx[1] = (int)Math.Round((vx[2] + vx[3] + vx[4]) / 3.0d);
                vy[1] = (int)Math.Round((vy[2] + vy[3] + vy[4]) / 3.0d);
                // The width is repeated because arrows are written apart from any DDPat path
                // state.
                tw.WriteLine(BThick[thick]);
                s = @"\path(" + fno(vx[0] + cox) + "," + fno(0 - vy[0] - coy) + ")";
                s = s + "(" + fno(vx[1] + cox) + "," + fno(0 - vy[1] - coy) + ")";
                tw.WriteLine(s);
                // The head is filled between these two commands; the closed path runs vertex 2, 3,
                // 4, the centroid and back to 2.
                tw.WriteLine(@"\shadingwithoutoutline");
                s = @"\blacken\path";
                s = s + "(" + fno(vx[2] + cox) + "," + fno(0 - vy[2] - coy) + ")";
                s = s + "(" + fno(vx[3] + cox) + "," + fno(0 - vy[3] - coy) + ")";
                s = s + "(" + fno(vx[4] + cox) + "," + fno(0 - vy[4] - coy) + ")";
                s = s + "(" + fno(vx[1] + cox) + "," + fno(0 - vy[1] - coy) + ")";
                s = s + "(" + fno(vx[2] + cox) + "," + fno(0 - vy[2] - coy) + ")";
                tw.WriteLine(s);
                tw.WriteLine(@"\outlinedshading");
                // Clearing modeLine prevents an end cap on the next record, since the arrow is
                // already complete.
                modeLine = false;
            }
        }

        /// <summary>
        /// Draws from the current point to the record's point, then makes that point current, so
        /// consecutive "T" records form a polyline.
        /// </summary>
        private void Trace()
        {
            int i;
            i = 1;
            do
            {
                no[i] = fntr(no[i], rscale);
                i += 1;
            }
            while (i <= 2);
            // Solid traces are a two-point \path; dashed ones carry the pattern between segments
            // through DDPat.
            if (ltype == 0)
            {
                string s = @"\path";
                s = s + "(" + fno(cx + cox) + "," + fno(0 - cy - coy) + ")";
                s = s + "(" + fno(no[1] + cox) + "," + fno(0 - no[2] - coy) + ")";
                tw.WriteLine(s);
            }
            else
            {
                // dotted, dashed or dash-dot lines
                DDPat(cx + cox, 0 - cy - coy, no[1] + cox, 0 - no[2] - coy, 0);
            }

            // The bounds use the same shifted, negated coordinates that were written.
            MaxMin(cx + cox, 0 - cy - coy);
            MaxMin(no[1] + cox, 0 - no[2] - coy);
            lastxs = cx + cox;
            lastys = 0 - cy - coy;
            lastxe = no[1] + cox;
            lastye = 0 - no[2] - coy;
            // The new current point is stored scaled but without the clipping origin, matching
            // MoveCurrent.
            cx = no[1];
            cy = no[2];
        }

        /// <summary>
        /// Draws a "B" record as a rectangle from corner (no[1], no[2]) to (no[3], no[4]); no[5]
        /// non-zero means filled.
        /// </summary>
        private void Boxes()
        {
            int i;
            tw.WriteLine(@"% boxes");
            i = 1;
            do
            {
                no[i] = fntr(no[i], rscale);
                i += 1;
            }
            while (i <= 4);
            // A filled box or a solid outline is one closed \path; only an unfilled dashed box
            // goes through DDPat.
            if (no[5] != 0 || ltype == 0)
            {
                string s;
                if (no[5] != 0)
                {
                    // The fill prefix comes from the last "O" or "G" record.
                    s = ShadeP[shade] + @"\path";
                    // After % the rest is a TeX comment, so both branches write the same command;
                    // the shade hint is only visible in the file.
                    if (MonoChrome)
                    {
                        tw.WriteLine(@"\shadingwithoutoutline");
                    }
                    else
                    {
                        // shade[0.9]とは 明度の比率が0.9という意味です。
                        tw.WriteLine(@"\shadingwithoutoutline%\shade[0.9]");
                    }
                }
                else
                {
                    s = @"\path";
                }

                // Corners are visited (x1,y1), (x1,y2), (x2,y2), (x2,y1) and back to (x1,y1) to
                // close the outline.
                s = s + "(" + fno(no[1] + cox) + "," + fno(0 - no[2] - coy) + ")";
                s = s + "(" + fno(no[1] + cox) + "," + fno(0 - no[4] - coy) + ")";
                s = s + "(" + fno(no[3] + cox) + "," + fno(0 - no[4] - coy) + ")";
                s = s + "(" + fno(no[3] + cox) + "," + fno(0 - no[2] - coy) + ")";
                s = s + "(" + fno(no[1] + cox) + "," + fno(0 - no[2] - coy) + ")";
                tw.WriteLine(s);
                if (no[5] != 0)
                {
                    tw.WriteLine(@"\outlinedshading");
                }
            }
            // no[5] <> 0 Or ltype = 0
            else
            {
                // no[5] = 0 And ltype <> 0
                idd = ddlast;
                // Each dashed box restarts its pattern at element 1.
                DDPatClear();
                // Each edge is dashed (mode 0) and then its corner is handled (mode 2), so corners
                // get a dot or the pattern moves to the next dash.
                DDPat(no[1] + cox, 0 - no[2] - coy, no[1] + cox, 0 - no[4] - coy, 0);
                DDPat(no[1] + cox, 0 - no[2] - coy, no[1] + cox, 0 - no[4] - coy, 2);
                DDPat(no[1] + cox, 0 - no[4] - coy, no[3] + cox, 0 - no[4] - coy, 0);
                DDPat(no[1] + cox, 0 - no[4] - coy, no[3] + cox, 0 - no[4] - coy, 2);
                DDPat(no[3] + cox, 0 - no[4] - coy, no[3] + cox, 0 - no[2] - coy, 0);
                DDPat(no[3] + cox, 0 - no[4] - coy, no[3] + cox, 0 - no[2] - coy, 2);
                DDPat(no[3] + cox, 0 - no[2] - coy, no[1] + cox, 0 - no[2] - coy, 0);
                DDPat(no[3] + cox, 0 - no[2] - coy, no[1] + cox, 0 - no[2] - coy, 2);
            }

            // Two opposite corners bound the whole box.
            MaxMin(no[1] + cox, 0 - no[2] - coy);
            MaxMin(no[3] + cox, 0 - no[4] - coy);
        }

        /// <summary>
        /// Handles "C" records: old files give a circle with a fill flag; new files give circles,
        /// ellipses and their arcs, approximated by 5-degree chords when they are dashed or
        /// partial.
        /// </summary>
        private void Circles()
        {
            float arad, eang;
            int n, i;
            int x0 = default;
            // Centre x, centre y and the first radius are scaled in place.
            for (i = 1; i <= 3; i++)
                no[i] = fntr(no[i], rscale);
            string s;
            float tk;
            int y0 = default;
            string list;
            float dx, dy, ang;
            // Old format: no[4] non-zero means filled.
            if (!NewN)
            {
                // old circles
                tw.WriteLine(@"% circles");
                // The fill prefix goes before \put, and the shading commands bracket the circle.
                if (no[4] != 0)
                {
                    s = ShadeP[shade];
                    tw.WriteLine(@"\shadingwithoutoutline");
                    // shade[1.0]で greyscale (背景が白くならない)、[0.9]でgreyscale (背景が白くなる)。
                }
                else
                {
                    s = "";
                }

                // \circle takes a diameter, so the radius is doubled.
                s = s + @"\put(" + fno(no[1] + cox) + "," + fno(0 - no[2] - coy) + @"){\circle";
                s = s + "{" + fno(2 * no[3]) + "}";
                s = s + "}";
                tw.WriteLine(s);
                if (no[4] != 0)
                {
                    tw.WriteLine(@"\outlinedshading");
                }

                // Bounds are the centre ± radius on both axes.
                MaxMin(no[1] + cox - no[3], 0 - no[2] - coy + no[3]);
                MaxMin(no[1] + cox + no[3], 0 - no[2] - coy - no[3]);
            }
            else
            {
                // new arcs
                no[4] = fntr(no[4], rscale);
                // New format: no[4] is the second radius, no[5] the start angle and no[6] the
                // sweep, both in hundredths of a degree, and no[7] the fill mode; equal radii mean
                // a circle.
                if (no[3] == no[4])
                {
                    // new circles
                    if (no[6] == 36000 & (ltype == 0 | no[7] != 0))
                    {
                        tw.WriteLine(@"% circles");
                        if (no[7] != 0)
                        {
                            s = ShadeP[shade];
                            if (MonoChrome)
                            {
                                tw.WriteLine(@"\shadingwithoutoutline");
                            }
                            else
                            {
                                // shade[0.9]とは 明度の比率が0.9という意味です。
                                tw.WriteLine(@"\shadingwithoutoutline%\shade[0.9]");
                            }
                        }
                        else
                        {
                            s = "";
                        }

                        s = s + @"\put(" + fno(no[1] + cox) + "," + fno(0 - no[2] - coy) + @"){\circle";
                        s = s + "{" + fno(2 * no[3]) + "}";
                        s = s + "}";
                        tw.WriteLine(s);
                        if (no[7] != 0)
                        {
                            tw.WriteLine(@"\outlinedshading");
                        }

                        MaxMin(no[1] + cox - no[3], 0 - no[2] - coy + no[4]);
                        MaxMin(no[1] + cox + no[3], 0 - no[2] - coy - no[4]);
                    }
                    else
                    {
                        // Angles are subtracted from 2π because y is negated; for example start 0
                        // and sweep 9000 (90°) give eang = 1.5π and arad = 2π.
                        eang = (float)(2.0f * Math.PI - (no[5] + no[6]) * Math.PI / 18000.0d);
                        arad = (float)(2.0f * Math.PI - no[5] * Math.PI / 18000.0d);
                        tw.WriteLine(@"% arcs or dashlined circles");
                        s = "";
                        // An unfilled solid arc is written as one \arc command; the chord points
                        // below then only feed the bounding box.
                        if (no[7] == 0 & ltype == 0)
                        {
                            s = @"\put(" + fno(no[1] + cox) + "," + fno(0 - no[2] - coy) + @"){\arc";
                            s = s + "{" + fno(2 * no[3]) + "}";
                            s = s + "{" + Conversions.ToString(eang) + "}";
                            s = s + "{" + Conversions.ToString(arad) + "}";
                            s = s + "}";
                            tw.WriteLine(s);
                        }
                        else if (no[7] != 0)
                        {
                            // A filled arc is written as a shaded polygon of chord points instead.
                            s = ShadeP[shade] + @"\path";
                            if (MonoChrome)
                            {
                                tw.WriteLine(@"\shadingwithoutoutline");
                            }
                            else
                            {
                                // shade[0.9]とは 明度の比率が0.9という意味です。
                                tw.WriteLine(@"\shadingwithoutoutline%\shade[0.9]");
                            }
                        }

                        // Roughly one chord per 5 degrees: a 90° sweep gives n = 18 chords and 19
                        // points.
                        tk = (float)(Math.Abs(arad - eang) * 180.0d / Math.PI);
                        n = (int)Math.Round(tk / 5.0d);
                        list = "";
                        // Unfilled dashed arcs restart the pattern so it runs along the chords
                        // from the arc start.
                        if (no[7] == 0 & ltype != 0)
                        {
                            idd = ddlast;
                            DDPatClear();
                        }

                        // A sweep under 2.5 degrees rounds to zero steps, which is raised to 1 so
                        // the step below never divides by zero.
                        if (n == 0)
                        {
                            n = 1;
                        }

                        // tk is reused as the angle step in radians.
                        tk = Math.Abs(arad - eang) / n;
                        for (i = 0; i <= n; i++)
                        {
                            // Points run from eang to eang + n·tk, which equals arad.
                            ang = eang + tk * i;
                            dx = (float)(no[3] * Math.Cos(ang));
                            dy = (float)(no[3] * Math.Sin(ang));
                            // Each chord point widens the bounds, so partial arcs are bounded by
                            // their actual extent rather than the full circle.
                            MaxMin((int)Math.Round(no[1] + cox + dx), (int)Math.Round(0 - no[2] - coy - dy));
                            // For filled arcs the points are collected into the \path; the first
                            // point is also kept in list to close the shape.
                            if (no[7] != 0 || ltype == 0)
                            {
                                if (i == 0)
                                {
                                    list = "(" + fno((int)Math.Round(no[1] + cox + dx)) + "," + fno((int)Math.Round(0 - no[2] - coy - dy)) + ")";
                                }

                                s = s + "(" + fno((int)Math.Round(no[1] + cox + dx)) + "," + fno((int)Math.Round(0 - no[2] - coy - dy)) + ")";
                                // A line break after every fifth coordinate pair keeps the output
                                // lines short.
                                if ((int)Math.Round((i + 1) / 5.0d) * 5.0d == i + 1)
                                {
                                    s = s + "\r\n";
                                }
                            }
                            else
                            {
                                // Dashed arcs pass each chord from the previous point to the
                                // current one to DDPat; the last point is not stored.
                                if (ltype != 0)
                                {
                                    // 破線orドット形式であった場合には分割されてきた開始位置と終了位置とがDDPatに渡される。
                                    if (i != 0)
                                    {
                                        DDPat(x0, y0, (int)Math.Round(no[1] + cox + dx), (int)Math.Round(0 - no[2] - coy - dy), 0);
                                    }

                                    if (i != n)
                                    {
                                        x0 = (int)Math.Round(no[1] + cox + dx);
                                        y0 = (int)Math.Round(0 - no[2] - coy - dy);
                                    }
                                }
                            }
                        } // for
                        // Fill mode 1 adds the centre, giving a pie slice; other modes close
                        // straight back to the first point.
                        if (no[7] != 0)
                        {
                            if (no[7] == 1)
                            {
                                s = s + "(" + fno(no[1] + cox) + "," + fno(0 - no[2] - coy) + ")";
                            }

                            s = s + list;
                            tw.WriteLine(s);
                            tw.WriteLine(@"\outlinedshading");
                        }
                    }
                } // 円か楕円か判定
                else if (no[6] == 36000 & (ltype == 0 | no[7] != 0))
                {
                    // new ellipses
                    tw.WriteLine(@"% ellipses");
                    // Full ellipse, solid or filled: written as one \ellipse with both diameters.
                    if (no[7] != 0)
                    {
                        s = ShadeP[shade];
                        if (MonoChrome)
                        {
                            tw.WriteLine(@"\shadingwithoutoutline");
                        }
                        else
                        {
                            // shade[0.9]とは 明度の比率が0.9という意味です。
                            tw.WriteLine(@"\shadingwithoutoutline%\shade[0.9]");
                        }
                    }
                    else
                    {
                        s = "";
                    }

                    // \ellipse takes the horizontal and vertical diameters.
                    s = s + @"\put(" + fno(no[1] + cox) + "," + fno(0 - no[2] - coy) + @"){\ellipse";
                    s = s + "{" + fno(2 * no[3]) + "}";
                    s = s + "{" + fno(2 * no[4]) + "}";
                    s = s + "}";
                    tw.WriteLine(s);
                    if (no[7] != 0)
                    {
                        tw.WriteLine(@"\outlinedshading");
                    }

                    MaxMin(no[1] + cox - no[3], 0 - no[2] - coy + no[4]);
                    MaxMin(no[1] + cox + no[3], 0 - no[2] - coy - no[4]);
                }
                else
                {
                    // new elliptic arcs
                    eang = (float)(2.0f * Math.PI - (no[5] + no[6]) * Math.PI / 18000.0d);
                    // Elliptic arcs and dashed ellipses are always approximated by chords, using
                    // the same angle handling as circular arcs.
                    arad = (float)(2.0f * Math.PI - no[5] * Math.PI / 18000.0d);
                    tw.WriteLine(@"% elliptic arcs or dashlined ellipses");
                    s = "";
                    // Unlike circular arcs there is no \arc form, so a solid unfilled elliptic arc
                    // is also a \path through the points.
                    if (no[7] != 0)
                    {
                        s = ShadeP[shade] + @"\path";
                        if (MonoChrome)
                        {
                            tw.WriteLine(@"\shadingwithoutoutline");
                        }
                        else
                        {
                            // shade[0.9]とは 明度の比率が0.9という意味です。
                            tw.WriteLine(@"\shadingwithoutoutline%\shade[0.9]");
                        }
                    }
                    else if (ltype == 0)
                    {
                        // Unfilled dashed elliptic arcs keep s empty and are drawn by DDPat only.
                        s = @"\path";
                    }

                    list = "";
                    // The dash pattern restarts so it runs along the arc from its first point.
                    if (no[7] == 0 & ltype != 0)
                    {
                        idd = ddlast;
                        DDPatClear();
                    }

                    tk = (float)(Math.Abs(arad - eang) * 180.0d / Math.PI);
                    n = (int)Math.Round(tk / 5.0d);
                    if (n == 0)
                    {
                        n = 1;
                    }

                    tk = Math.Abs(arad - eang) / n;
                    for (i = 0; i <= n; i++)
                    {
                        ang = eang + tk * i;
                        dx = (float)(no[3] * Math.Cos(ang));
                        // The horizontal radius scales the cosine and the vertical radius the
                        // sine.
                        dy = (float)(no[4] * Math.Sin(ang));
                        MaxMin((int)Math.Round(no[1] + cox + dx), (int)Math.Round(0 - no[2] - coy - dy));
                        // Filled or solid arcs collect points into s; dashed ones pass chords to
                        // DDPat.
                        if (no[7] != 0 || no[7] == 0 & ltype == 0)
                        {
                            if (i == 0)
                            {
                                list = "(" + fno((int)Math.Round(no[1] + cox + dx)) + "," + fno((int)Math.Round(0 - no[2] - coy - dy)) + ")";
                            }

                            s = s + "(" + fno((int)Math.Round(no[1] + cox + dx)) + "," + fno((int)Math.Round(0 - no[2] - coy - dy)) + ")";
                            if ((int)Math.Round((i + 1) / 5.0d) * 5.0d == i + 1)
                            {
                                s = s + "\r\n";
                            }
                        }
                        else
                        {
                            if (ltype != 0)
                            {
                                // 破線orドット形式であった場合には分割されてきた開始位置と終了位置とがDDPatに渡される。
                                if (i != 0)
                                {
                                    DDPat(x0, y0, (int)Math.Round(no[1] + cox + dx), (int)Math.Round(0 - no[2] - coy - dy), 0);
                                }

                                if (i != n)
                                {
                                    x0 = (int)Math.Round(no[1] + cox + dx);
                                    y0 = (int)Math.Round(0 - no[2] - coy - dy);
                                }
                            }
                        }
                    }

                    // for
                    if (no[7] != 0)
                    {
                        // Fill mode 1 adds the centre to make an elliptic sector; the first point
                        // closes the shape.
                        if (no[7] == 1)
                        {
                            s = s + "(" + fno(no[1] + cox) + "," + fno(0 - no[2] - coy) + ")";
                        }

                        s = s + list;
                        tw.WriteLine(s);
                        tw.WriteLine(@"\outlinedshading");
                    }
                    else if (ltype == 0)
                    {
                        // A solid unfilled elliptic arc is written as the open polyline through
                        // its points.
                        tw.WriteLine(s);
                    }
                }
            }
        }

        /// <summary>
        /// Turns an "R" record (count followed by coordinates) into the Polygons layout (count,
        /// fill flag, coordinates) with the flag set to 0, i.e. unfilled.
        /// </summary>
        private void Rect()
        {
            int i;
            // Copying from the top down moves every value one place up without overwriting one not
            // yet moved: with no[1] = 2, no[2..5] move to no[3..6].
            for (i = 2 * no[1]; i >= 1; i--)
                no[i + 2] = no[i + 1];
            no[2] = 0;
            Polygons();
        }

        /// <summary>
        /// Draws a "D" record: no[1] vertices, no[2] fill flag, then x,y pairs from no[3].
        /// </summary>
        private void Polygons()
        {
            int i;
            string s;
            int x0, y0;
            // Only the coordinate pairs are scaled; count and flag stay as they are.
            for (i = 1; i <= 2 * no[1]; i++)
                no[i + 2] = fntr(no[i + 2], rscale);
            tw.WriteLine(@"% polygons");
            // A filled or solid polygon is one \path through the vertices in the given order,
            // closed only if the record repeats the first vertex.
            if (no[2] != 0 || ltype == 0)
            {
                if (no[2] != 0)
                {
                    s = ShadeP[shade] + @"\path";
                    if (MonoChrome)
                    {
                        tw.WriteLine(@"\shadingwithoutoutline");
                    }
                    else
                    {
                        // shade[0.9]とは 明度の比率が0.9という意味です。
                        tw.WriteLine(@"\shadingwithoutoutline%\shade[0.9]");
                    }
                }
                else
                {
                    s = @"\path";
                }

                // Vertex i sits at no[2i+1], no[2i+2].
                for (i = 1; i <= no[1]; i++)
                {
                    s = s + "(" + fno(no[2 * i + 1] + cox) + "," + fno(0 - no[2 * i + 2] - coy) + ")";
                    MaxMin(no[2 * i + 1] + cox, 0 - no[2 * i + 2] - coy);
                }

                tw.WriteLine(s);
                if (no[2] != 0)
                {
                    tw.WriteLine(@"\outlinedshading");
                }
            }
            // no[2] <> 0 Or ltype = 0
            else
            {
                // no[2] = 0 And ltype <> 0
                idd = ddlast;
                DDPatClear();
                // Unfilled dashed polygons restart the pattern and walk each edge from the
                // previous vertex.
                x0 = no[3] + cox;
                y0 = 0 - no[4] - coy;
                MaxMin(x0, y0);
                // Each edge is dashed and then its end vertex is handled as a corner (mode 2).
                for (i = 2; i <= no[1]; i++)
                {
                    DDPat(x0, y0, no[2 * i + 1] + cox, 0 - no[2 * i + 2] - coy, 0);
                    DDPat(x0, y0, no[2 * i + 1] + cox, 0 - no[2 * i + 2] - coy, 2);
                    x0 = no[2 * i + 1] + cox;
                    y0 = 0 - no[2 * i + 2] - coy;
                    MaxMin(no[2 * i + 1] + cox, 0 - no[2 * i + 2] - coy);
                }
            }
        }

        /// <summary>
        /// Draws a "P" record as a small filled dot at the scaled point.
        /// </summary>
        private void Points()
        {
            int i;
            tw.WriteLine(@"% points");
            i = 1;
            do
            {
                no[i] = fntr(no[i], rscale);
                i += 1;
            }
            while (i <= 2);
            tw.WriteLine(@"\shadingwithoutoutline");
            string s;
            // The dot has a fixed diameter of 20 units (0.2 mm) whatever the scale.
            s = @"\put(" + fno(no[1] + cox) + "," + fno(0 - no[2] - coy) + @"){\circle*{20}}";
            tw.WriteLine(s);
            tw.WriteLine(@"\outlinedshading");
            MaxMin(no[1] + cox, 0 - no[2] - coy);
        }

        /// <summary>
        /// Draws one segment with the dash pattern carried over from earlier segments; adjust 0
        /// dashes the segment, 1 caps the end of a line or trace run, 2 handles a corner of a box,
        /// polygon edge or chord.
        /// </summary>
        private void DDPat(int xs, int ys, int xe, int ye, int adjust)
        {
            string s;
            float sl, r0;
            int x, y;
            // Length of the segment in output units.
            sl = (float)Math.Sqrt(Math.Pow(xe - xs, 2) + Math.Pow(ye - ys, 2));
            if (adjust == 0)
            {
                while (true)
                {
                    // The whole rest of the segment fits into what is left of the current element.
                    if (sl <= dd[idd])
                    {
                        // Odd elements are dashes and are drawn; even elements are gaps and are
                        // only counted down.
                        if ((int)Math.Round(idd / 2.0d) * 2.0d != idd)
                        {
                            s = "(" + fno(xs) + "," + fno(ys) + ")(" + fno(xe) + "," + fno(ye) + ")";
                            // A continuing dash repeats the start point in the coordinate list of
                            // the open \path; a fresh dash opens a new \path.
                            if (!ddcont)
                            {
                                tw.WriteLine(@"\path" + s);
                            }
                            else
                            {
                                tw.WriteLine(s);
                            }
                        }

                        // Example: 25 units left of a 75-unit dash and a 20-unit segment leave 5,
                        // and the next segment continues the same dash.
                        dd[idd] = (int)Math.Round((float)(dd[idd] - sl));
                        // An element used up exactly moves on to the next one and closes the path.
                        if (dd[idd] <= 0)
                        {
                            DDPatClear();
                            break;
                        }
                        else
                        {
                            ddcont = true;
                            break;
                        }
                    }
                    else // 長さ残量を比較する。残量<線長
                    {
                        // Split point at distance dd[idd] from the start: for (0,0)→(100,0) with
                        // 30 left it is (30,0).
                        x = (int)Math.Round((float)(((sl - dd[idd]) * xs + dd[idd] * xe) / sl));
                        y = (int)Math.Round((float)(((sl - dd[idd]) * ys + dd[idd] * ye) / sl));
                        if ((int)Math.Round(idd / 2.0d) * 2.0d != idd)
                        {
                            s = "(" + fno(xs) + "," + fno(ys) + ")(" + fno(x) + "," + fno(y) + ")";
                            if (!ddcont)
                            {
                                tw.WriteLine(@"\path" + s);
                            }
                            else
                            {
                                tw.WriteLine(s);
                            }
                        }

                        xs = x;
                        ys = y;
                        // The rest of the segment is handled with the next element in the next
                        // loop pass.
                        DDPatClear();
                        sl = (float)Math.Sqrt(Math.Pow(xe - xs, 2) + Math.Pow(ye - ys, 2));
                    }
                }
            }

            // adjust <> 0
            else if (adjust == 1)
            {
                // Mode 1 adds nothing if the run ended inside a dash that had already started.
                if ((int)Math.Round(idd / 2.0d) * 2.0d != idd & dd[idd] != ddo[idd])
                {
                    return; // 連続する描画が始まらない。
                }

                // Ended in a gap of which less than twice the line width was used: the end point
                // is written without \path, so it joins the coordinate list of the last open
                // \path.
                if ((int)Math.Round(idd / 2.0d) * 2.0d == idd & ddo[idd] - dd[idd] < 2.0d * thickness)
                {
                    // 短すぎると判断すれば、描かない
                    tw.WriteLine("(" + fno(xe) + "," + fno(ye) + ")");
                }
                else
                {
                    // 1ドットの直線は計算不可として、描く
                    r0 = (float)(thickness / 4.0d);
                    // Otherwise a stub of length r0 ending at the end point is drawn; thickness 20
                    // gives 5, raised to the 10-unit minimum.
                    if (r0 < 10.0d)
                    {
                        r0 = 10.0f;
                    }

                    // The point r0 back from the end toward the start.
                    x = (int)Math.Round((float)(((sl - r0) * xe + r0 * xs) / sl));
                    y = (int)Math.Round((float)(((sl - r0) * ye + r0 * ys) / sl));
                    s = "(" + fno(x) + "," + fno(y) + ")(" + fno(xe) + "," + fno(ye) + ")";
                    tw.WriteLine(@"\path" + s);
                }
            }
            else
            {
                // 破線最後の一点を打つ時
                if ((int)Math.Round(idd / 2.0d) * 2.0d != idd & dd[idd] != ddo[idd])
                {
                    return; // 連続する描画が始まらない。
                }

                // 破線の最後の1点を打つに適するかどうか判定
                if ((int)Math.Round(idd / 2.0d) * 2.0d == idd)
                {
                    // Mode 2: in a gap with more than two thirds still left, the corner point is
                    // added to the open path and the gap restarts at full length.
                    if (dd[idd] > ddo[idd] * 2.0d / 3.0d)
                    {
                        // 適するなら、描く。描き方は線分を描くのと同じ。
                        tw.WriteLine("(" + fno(xe) + "," + fno(ye) + ")");
                        // The path is marked closed, so the next dash opens a new \path.
                        ddcont = false;
                        dd[idd] = ddo[idd];
                    }
                    else
                    {
                        // A gap mostly used moves straight on to the next element instead.
                        DDPatClear();
                        // thickness=20のとき、ddo(idd)/3がドットの残長。2/3までなら、ケツに点を打っても見えるという判定。
                    }
                }
                else
                {
                    // 1ドットの直線は計算不可として、描く
                    r0 = (float)(thickness / 4.0d);
                    if (r0 < 10.0d)
                    {
                        r0 = 10.0f;
                    }

                    x = (int)Math.Round((float)(((sl - r0) * xe + r0 * xs) / sl));
                    y = (int)Math.Round((float)(((sl - r0) * ye + r0 * ys) / sl));
                    s = "(" + fno(x) + "," + fno(y) + ")(" + fno(xe) + "," + fno(ye) + ")";
                    tw.WriteLine(@"\path" + s);
                }
            }
        }

        /// <summary>
        /// Moves to the next pattern element; past the last one it wraps to element 1 and restores
        /// every remaining length from ddo.
        /// </summary>
        private void DDPatClear()
        {
            int i;
            idd = idd + 1;
            ddcont = false;
            // Callers set idd = ddlast before calling this to force a fresh start at element 1.
            if (idd > ddlast)
            {
                idd = 1;
                for (i = 1; i <= ddlast; i++)
                    dd[i] = ddo[i];
            }
        }

        /// <summary>
        /// Sets chrtype and, for old files, chrsize and rotation from an "F" record; new files name
        /// the font in comstring.
        /// </summary>
        private void FontSelect()
        {
            float t;
            if (!NewN)
            {
                // old
                t = no[3] * rscale;
                // Old files give the size in no[3]; scaled 10 falls in the 9.5..11 band and gives
                // 4, \normalsize.
                if (t < 6.5d)
                {
                    chrsize = 0;
                }
                else if (t < 7.5d)
                {
                    chrsize = 1;
                }
                else if (t < 8.5d)
                {
                    chrsize = 2;
                }
                else if (t < 9.5d)
                {
                    chrsize = 3;
                }
                else if (t < 11.0d)
                {
                    chrsize = 4;
                }
                else if (t < 13.0d)
                {
                    chrsize = 5;
                }
                else if (t < 15.0d)
                {
                    chrsize = 6;
                }
                else if (t < 18.0d)
                {
                    chrsize = 7;
                }
                else if (t < 22.0d)
                {
                    chrsize = 8;
                }
                else
                {
                    chrsize = 9;
                }

                // The old font code comes from no[2] when no[1] is 0, otherwise from no[1] minus
                // 2.
                if (no[1] == 0)
                {
                    chrtype = no[2];
                }
                else
                {
                    chrtype = no[1] - 2;
                }

                Vertical = false;
                // Old-format vertical text is always treated as rotated by 90 degrees.
                if (no[6] == 1)
                {
                    Vertical = true;
                    fontangle = 90.0f;
                }
            }
            else
            {
                // new
                chrtype = 0;
                string s;
                // The appended "/" makes the name match a whole list entry, not just the front of
                // a longer name.
                s = comstring + "/";
                // Checks run in order and later matches win; a name in no list keeps chrtype 0.
                if (Strings.InStr(fontM, s) != 0)
                {
                    chrtype = 0;
                }

                if (Strings.InStr(fontG, s) != 0)
                {
                    chrtype = 1;
                }

                if (Strings.InStr(fontB, s) != 0)
                {
                    chrtype = 1;
                }

                if (Strings.InStr(fontI, s) != 0)
                {
                    chrtype = 2;
                }

                if (Strings.InStr(fontBI, s) != 0)
                {
                    chrtype = 3;
                }

                // The symbol font switches StringSet to math mode and SpecialC to the Greek and
                // symbol tables.
                if (Strings.InStr(fontSY, s) != 0)
                {
                    chrtype = 4;
                    tw.WriteLine(@"% Symbol font is selected, but the string is simply inserted between two $'s");
                }
            }
        }

        /// <summary>
        /// Sets size and angle from an "H" record: no[1] is the size in hundredths and no[3] the
        /// angle in hundredths of a degree.
        /// </summary>
        private void FontMetric()
        {
            float t;
            // Example: no[1] = 2000 with rscale 0.5 gives t = 10, band 9.5..11, chrsize 4.
            t = (float)(no[1] * rscale / 100.0d);
            if (t < 6.5d)
            {
                chrsize = 0;
            }
            else if (t < 7.5d)
            {
                chrsize = 1;
            }
            else if (t < 8.5d)
            {
                chrsize = 2;
            }
            else if (t < 9.5d)
            {
                chrsize = 3;
            }
            else if (t < 11.0d)
            {
                chrsize = 4;
            }
            else if (t < 13.0d)
            {
                chrsize = 5;
            }
            else if (t < 15.0d)
            {
                chrsize = 6;
            }
            else if (t < 18.0d)
            {
                chrsize = 7;
            }
            else if (t < 22.0d)
            {
                chrsize = 8;
            }
            else
            {
                chrsize = 9;
            }

            Vertical = false;
            // Any non-zero angle marks the string as rotated, e.g. no[3] = 4500 gives 45 degrees.
            fontangle = (float)(no[3] / 100.0d);
            if (no[3] != 0)
            {
                Vertical = true;
            }
        }

        /// <summary>
        /// Writes one "S" (kanji = 0) or "K" (kanji = 1) string at the current point, estimating
        /// its width and height to place it, bound it and advance the current point.
        /// </summary>
        private void StringSet(int kanji)
        {
            float clx, cly, vpos;
            string s, aa;
            tw.WriteLine(@"% strings");
            // Width grows with the encoded byte count, so double-byte characters count twice:
            // "abc" at chrsize 4 gives 3 × 10 × 455 × 0.3515 / 10 ≈ 480 units.
            clx = (float)(LenB(comstring) * (6 + chrsize) * epitch * Ptmm / 10.0d);
            // Height uses eheight for "S" and jheight for "K"; chrsize 4 with eheight gives about
            // 241 units.
            if (kanji == 0)
            {
                cly = eheight * (6 + chrsize) * Ptmm * 100.0f;
            }
            else
            {
                cly = jheight * (6 + chrsize) * Ptmm * 100.0f;
            }

            // Rotated text is shifted horizontally by the height times the sine of the angle;
            // unrotated text is not shifted.
            if (!Vertical)
            {
                vpos = 0.0f;
            }
            else
            {
                vpos = (float)(-cly * Math.Sin(fontangle * Math.PI / 180.0d));
            }

            // Between 90 and 270 degrees the cosine is negative, so the shift also moves back by
            // the projected width.
            if (fontangle > 90.0f & fontangle < 270.0f)
            {
                vpos = (float)(vpos + clx * Math.Cos(fontangle * Math.PI / 180.0d));
            }

            // Here, chrtype = 0 : Times-Roman, 1 : Times-Bold, 2 : Times-Italic, 3 : Times-BoldItalic, 4 : Symbol
            string k = "";
            // Leading spaces of every string become ~, so TeX does not drop them.
            headspace = true;
            SpecialC(ref k);
            // s is a TeX comment line with an alternative rotate-environment form; it is only
            // written for rotated strings.
            s = @"% \put(" + fno(cx + cox) + "," + fno(0 - cy - coy) + @"){\begin{rotate}{" + Conversions.ToString(fontangle) + "} ";
            if (Vertical)
            {
                aa = @"\put(" + fno((int)Math.Round(cx + cox + vpos)) + "," + fno(0 - cy - coy) + "){";
            }
            else
            {
                aa = @"\put(" + fno(cx + cox) + "," + fno(0 - cy - coy) + "){";
            }

            s = s + CharSize[chrsize];
            aa = aa + CharSize[chrsize];
            // Rotated symbol text gets its $ pair inside \rotatebox instead of around it.
            if (!Vertical || (chrtype != 4))
            {
                s = s + SCharP[chrtype];
                aa = aa + SCharP[chrtype];
            }

            if (!Vertical)
            {
                aa = aa + k;
                aa = aa + ECharP[chrtype] + "}";
            }
            else
            {
                // The math wrapping is put around the converted text before rotation.
                if (chrtype == 4)
                {
                    k = SCharP[chrtype] + k + ECharP[chrtype];
                }

                s = s + k;
                // \rotatebox with origin=l turns the text about its left end.
                aa = aa + @"\rotatebox[origin=l]{" + Conversions.ToString(fontangle) + "}{" + k + "}";
                if (chrtype != 4)
                {
                    s = s + ECharP[chrtype] + @"\end{rotate}}";
                    aa = aa + ECharP[chrtype] + "}";
                }
                else
                {
                    s = s + @"\end{rotate}}";
                    aa = aa + "}";
                }

                tw.WriteLine(s);
            }

            tw.WriteLine(aa);
            // The first bounds point is the placement point including the rotation shift.
            MaxMin((int)Math.Round(cx + cox + vpos), 0 - cy - coy);
            if (!Vertical)
            {
                MaxMin((int)Math.Round(cx + cox + vpos + clx), (int)Math.Round(0 - cy - coy + cly));
                // The current point advances by the estimated width, so consecutive strings follow
                // one another.
                cx = (int)Math.Round(cx + clx);
            }
            else
            {
                MaxMin((int)Math.Round(cx + cox + vpos + clx * Math.Cos(fontangle * Math.PI / 180.0d)), (int)Math.Round(0 - cy - coy + cly * Math.Cos(fontangle * Math.PI / 180.0d) + clx * Math.Sin(fontangle * Math.PI / 180.0d)));
                // For rotated text the current point moves along the rotated baseline, using the
                // shift and the projected width and height.
                cx = (int)Math.Round(cx + vpos + clx * Math.Cos(fontangle * Math.PI / 180.0d));
                cy = (int)Math.Round(cy - cly * Math.Cos(fontangle * Math.PI / 180.0d) - clx * Math.Sin(fontangle * Math.PI / 180.0d));
            }
        }

        /// <summary>
        /// Converts comstring character by character into TeX, appending to t and handling Ngraph
        /// backslash escapes; the symbol font uses the Greek and math tables instead.
        /// </summary>
        public void SpecialC(ref string t)
        {
            int i;
            string s, ss;
            string aa;
            for (i = 1; i <= Strings.Len(comstring); i++)
            {
                s = Strings.Mid(comstring, i, 1);
                // Cleared at the first non-space character, after which spaces stay ordinary
                // spaces.
                if (headspace && s != @" ")
                {
                    headspace = false;
                }

                // Text fonts use the SpR table and LTXstrR escaping.
                if (chrtype != 4)
                {
                    switch (s)
                    {
                        case @"\":
                            {
                                // A backslash as the last character has nothing to escape and gets
                                // a fixed TeX form.
                                if (i == Strings.Len(comstring))
                                {
                                    t = t + @"{\leavevmode\tt\rlap=Y}";
                                }
                                else
                                {
                                    ss = Strings.Mid(comstring, i + 1, 1);
                                    switch (ss)
                                    {
                                        // "\b" adds a negative kern and consumes the "b".
                                        case @"b":
                                            {
                                                t = t + @"{\kern-1.3ex}";
                                                i = i + 1;
                                                break;
                                            }

                                        // "\&" produces nothing; both characters are consumed.
                                        case @"&":
                                            {
                                                i = i + 1;
                                                break;
                                            }

                                        case @"\":
                                            {
                                                t = t + @"$\backslash$";
                                                i = i + 1;
                                                break;
                                            }

                                        // "\xHH" needs two hex digits after the x; a shorter tail
                                        // consumes only the x.
                                        case @"x":
                                            {
                                                if (i + 3 > Strings.Len(comstring))
                                                {
                                                    i = i + 1; // 誤フォーマット対策
                                                }
                                                else
                                                {
                                                    // Example "\xB1": aa = "&HB1", Val gives 177, which
                                                    // is at least A0 (160), so SpR[17] is used.
                                                    aa = "&H" + Strings.UCase(Strings.Mid(comstring, i + 2, 2));
                                                    if (Conversion.Val(aa) >= Conversion.Val("&HA0") & Conversion.Val(aa) <= Conversion.Val("&HFF"))
                                                    {
                                                        t = t + SpR[(int)Math.Round(Conversion.Val(aa) - Conversion.Val("&HA0"))];
                                                    }
                                                    else
                                                    {
                                                        s = Conversions.ToString(Strings.ChrW((int)Math.Round(Conversion.Val(aa))));
                                                        t = t + LTXstrR(s);
                                                    }

                                                    // i skips the x and both hex digits; the loop's
                                                    // increment then moves past them.
                                                    i = i + 3;
                                                }

                                                break;
                                            }
                                    }
                                }

                                break;
                            }

                        // A hyphen is set in math mode as a minus sign.
                        case @"-":
                            {
                                // [Ngraphのセパレータ「Legend(String)」はハイフン1個のコード。]
                                t = t + @"$-$";
                                break;
                            }

                        default:
                            {
                                t = t + LTXstrR(s);
                                break;
                            }
                    }
                }
                else
                {
                    // Symbol font: letters map through UG and LG; other characters go through
                    // LTXstrS.
                    int st = Strings.AscW(s);
                    // [S]
                    if (st >= 65 && st <= 90)
                    {
                        // For example "D" (68) gives UG[3].
                        t = t + UG[Strings.AscW(s) - 65];
                    }
                    // [s]
                    else if (st >= 97 && st <= 122)
                    {
                        t = t + LG[Strings.AscW(s) - 97];
                    }
                    // [\]
                    else if (st == 92)
                    {
                        // A trailing backslash gets the same fixed form as in text fonts.
                        if (i == Strings.Len(comstring))
                        {
                            t = t + @"{\leavevmode\tt\rlap=Y}"; // Kern backslash to become closer to yen symbol
                        }
                        else
                        {
                            ss = Strings.Mid(comstring, i + 1, 1);
                            switch (ss)
                            {
                                // "\\" in the symbol font gives a stacked-dot construction.
                                case @"\":
                                    {
                                        t = t + @"\mbox{\setbox0 \hbox{$\cdot$}\raise-0.2em \copy0 \raise0.2em \copy0 \raise-0.2em \box0}";
                                        i = i + 1;
                                        break;
                                    }

                                case @"x":
                                    {
                                        if (i + 3 > Strings.Len(comstring))
                                        {
                                            i = i + 1; // 誤フォーマット対策
                                        }
                                        else
                                        {
                                            aa = "&H" + Strings.UCase(Strings.Mid(comstring, i + 2, 2));
                                            double d = Conversion.Val(aa);
                                            if (d >= Conversion.Val("&HA0") && d <= Conversion.Val("&HFF"))
                                            {
                                                t = t + SpS[(int)Math.Round(Conversion.Val(aa) - Conversion.Val("&HA0"))];
                                                // Codes E6..EF and F3 and above use \fontGRAMath, so
                                                // the header must declare it.
                                                if (Conversion.Val(aa) >= Conversion.Val("&HE6") & Conversion.Val(aa) <= Conversion.Val("&HEF"))
                                                {
                                                    ExtraFont = true;
                                                }
                                                else if (Conversion.Val(aa) >= Conversion.Val("&HF3"))
                                                {
                                                    ExtraFont = true;
                                                }
                                            }
                                            else if (d == Conversion.Val("&H27"))
                                            {
                                                // Code 27 hex gives \ni.
                                                t = t + @"\ni ";
                                            }
                                            else
                                            {
                                                // Other codes are turned into their character and
                                                // escaped for math mode.
                                                s = Conversions.ToString(Strings.ChrW((int)Math.Round(Conversion.Val(aa))));
                                                t = t + LTXstrS(s);
                                            }

                                            i = i + 3;
                                        }

                                        break;
                                    }
                            }
                        }
                    }
                    else
                    {
                        // Any other symbol-font character, digits and punctuation included, goes
                        // through LTXstrS.
                        t = t + LTXstrS(s);
                    } // それ以外の記号の入力の解釈
                }
            }
        }

        /// <summary>
        /// Counts bytes in code page 932, so double-byte characters count as two for StringSet's
        /// width estimate.
        /// </summary>
        private int LenB(string str)
        {
            return System.Text.Encoding.GetEncoding(932).GetByteCount(str);
        }

        /// <summary>
        /// Escapes one character for text mode: TeX special characters get escaped or typewriter
        /// forms; anything else passes through unchanged.
        /// </summary>
        private string LTXstrR(string s)
        {
            string b;
            switch (s)
            {
                case @"^":     // U+005E 'CIRCUMFLEX ACCENT'
                    {
                        b = @"{\tt\symbol{'136}}";
                        break;
                    }

                case @"_":     // U+005F 'LOW LINE'
                    {
                        b = @"{\tt \_}";
                        break;
                    }

                // A leading space becomes ~ so TeX keeps it; later spaces stay plain.
                case @" ":     // U+0020 'SPACE'
                    {
                        if (headspace)
                        {
                            b = "~";
                        }
                        else
                        {
                            b = " ";
                        }

                        break;
                    }

                case @"~":     // U+007E 'TILDE'
                    {
                        b = @"{\tt\symbol{'176}}";
                        break;
                    }

                case @"%":     // U+0025 'PERCENT SIGN'
                    {
                        b = @"\%";
                        break;
                    }

                case @"&":     // U+0026 'AMPERSAND'
                    {
                        b = @"\&";
                        break;
                    }

                case @"$":     // U+0024 'DOLLAR SIGN'
                    {
                        b = @"\$";
                        break;
                    }

                case @"#":     // U+0023 'NUMBER SIGN'
                    {
                        b = @"\#";
                        break;
                    }

                case @"@":     // U+0040 'COMMERCIAL AT'
                    {
                        b = @"{\tt @}";
                        break;
                    }

                case @"{":     // U+007B 'LEFT CURLY BRACKET'
                    {
                        b = @"\{";
                        break;
                    }

                case @"}":     // U+007D 'RIGHT CURLY BRACKET'
                    {
                        b = @"\}";
                        break;
                    }

                case @"<":     // U+003C 'LESS-THAN SIGN'
                    {
                        b = "$<$";
                        break;
                    }

                case @">":     // U+003E 'GREATER-THAN SIGN'
                    {
                        b = "$>$";
                        break;
                    }

                case @"|":     // U+007C 'VERTICAL LINE'
                    {
                        b = @"$|$";
                        break;
                    }

                default:
                    {
                        b = s;
                        break;
                    }
            }

            return b;
        }

        /// <summary>
        /// Maps one symbol-font character to its math-mode form; characters without a case pass
        /// through unchanged.
        /// </summary>
        private string LTXstrS(string s)
        {
            string b;
            switch (s)
            {
                case @"_":     // U+005F '_'
                    {
                        b = @"\mbox{\tt\_}";
                        break;
                    }

                case @"~":     // U+007E '~'
                    {
                        b = @"\sim ";
                        break;
                    }

                case @"%":     // U+0025 '%'
                    {
                        b = @"\mbox{\%}";
                        break;
                    }

                case @"&":     // U+0026 '&'
                    {
                        b = @"\mbox{\&}";
                        break;
                    }

                case @"#":     // U+0023 '#'
                    {
                        b = @"\mbox{\#}";
                        break;
                    }

                case @"{":     // U+007B '{'
                    {
                        b = @"\mbox{\{}";
                        break;
                    }

                case @"}":     // U+007D '}'
                    {
                        b = @"\mbox{\}}";
                        break;
                    }

                // In the symbol font "$" and the double quote stand for quantifiers, so they map
                // to \exists and \forall.
                case @"$":     // U+0024 '$'
                    {
                        b = @"\exists ";
                        break;
                    }

                case @"""":     // U+0022 '"'
                    {
                        b = @"\forall ";
                        break;
                    }

                case @"-":     // U+002D '-'
                    {
                        b = @"\mbox{--}";
                        break;
                    }

                case @"^":     // U+005E '^'
                    {
                        b = @"\perp ";
                        break;
                    }

                case @"`":     // U+0060 '`'
                    {
                        b = @"~\overline{\mbox{\phantom{x}}}";
                        break;
                    }

                case @"@":     // U+0040 '@'
                    {
                        b = @"\cong ";
                        break;
                    }

                default:
                    {
                        b = s;
                        break;
                    }
            }

            return b;
        }
    }
}
