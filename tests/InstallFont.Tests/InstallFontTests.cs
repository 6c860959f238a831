/*
 * Runs the built InstallFont through the dotnet host against throwaway WINDIR folders, then checks
 * its exit code, the copied fonts, win.ini and its log. xUnit creates a new instance for each
 * test, so each test gets its own temp root, which Dispose deletes. NewWindir makes folders under
 * that root, and each call to Run starts one process. The expected codes hold one decimal digit
 * per font argument, in argument order.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace InstallFont.Tests
{
    /// <summary>
    /// Starts the built InstallFont as a process, as an installer does, and reads its exit code and files.
    /// </summary>
    public class InstallFontTests : IDisposable
    {
        /// <summary>
        /// The tests read the system DejaVu fonts, so these files must exist on the host.
        /// </summary>
        private const string Fonts = "/usr/share/fonts/truetype/dejavu";
        private static readonly string Sans = Path.Combine(Fonts, "DejaVuSans.ttf");
        private static readonly string Serif = Path.Combine(Fonts, "DejaVuSerif.ttf");

        private readonly string _root = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() => Directory.Delete(_root, true);

        private string NewWindir(bool withFonts = true)
        {
            string windir = Path.Combine(_root, Path.GetRandomFileName());
            // Without withFonts only the WINDIR folder itself exists, and the tests expect status
            // 3 then.
            Directory.CreateDirectory(withFonts ? Path.Combine(windir, "fonts") : windir);
            return windir;
        }

        private static int Run(string windir, params string[] args)
        {
            // The relative InstallFont.dll is found in the test output folder, which is also where
            // the log folder is read.
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = AppContext.BaseDirectory };
            start.ArgumentList.Add("InstallFont.dll");
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            // The child inherits this process's environment, so WINDIR has to be removed
            // explicitly to test the unset case.
            if (windir == null)
                start.Environment.Remove("WINDIR");
            else
                start.Environment["WINDIR"] = windir;
            using var process = Process.Start(start);
            process.WaitForExit();
            return process.ExitCode;
        }

        [Fact]
        public void InstallsFontsIntoFontsFolderAndWinIni()
        {
            string windir = NewWindir();

            // Each installed file adds the digit 1, so two files give 11.
            Assert.Equal(11, Run(windir, Sans, Serif));
            Assert.True(File.Exists(Path.Combine(windir, "fonts", "DejaVuSans.ttf")));
            Assert.True(File.Exists(Path.Combine(windir, "fonts", "DejaVuSerif.ttf")));
            Assert.Equal(
                new[] { "[fonts]", "DejaVuSans(TrueType)=DejaVuSans.ttf", "DejaVuSerif(TrueType)=DejaVuSerif.ttf" },
                File.ReadAllLines(Path.Combine(windir, "win.ini")));
        }

        [Fact]
        public void EachFileAppendsItsStatusDigit()
        {
            string windir = NewWindir();
            // The missing file gives 2 and Sans gives 1, so the code is 21.
            Assert.Equal(21, Run(windir, Path.Combine(windir, "missing.ttf"), Sans));

            Assert.Equal(3, Run(NewWindir(withFonts: false), Sans));

            string text = Path.Combine(_root, "x.ttf");
            File.WriteAllText(text, "not a font");
            Assert.Equal(4, Run(NewWindir(), text));

            windir = NewWindir();
            Directory.CreateDirectory(Path.Combine(windir, "win.ini"));
            Assert.Equal(5, Run(windir, Sans));

            Assert.Equal(9, Run(null, Sans));

            Assert.Equal(255, Run(NewWindir()));
        }

        [Fact]
        public void LogsEachStatusAndTheExitCode()
        {
            Assert.Equal(12, Run(NewWindir(), Sans, Path.Combine(_root, "missing.ttf")));

            string[] log = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "log", "InstallFont.log"));
            // The log stays in the shared build output across runs, so only its last four lines
            // are checked.
            Assert.Equal(new[] { "1", "12", "12", "12" }, log[^4..]);
        }
    }
}
