/*
 * Asks in a yes/no dialog whether to rebuild, then runs the .NET 3.5 MSBuild on the project file
 * given as the first argument and waits for it to finish. If the build exits with code zero, every
 * file in the builder source directory whose name contains ".dll" is copied into the target
 * directory, overwriting existing copies.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
namespace TutorialFileCopy
{

    class Program
    {
        // input params: projectfilename outputdir targetdir buildersrcdir
        [STAThread]
        static void Main(string[] args)
        {
            // Answering No ends the program before any argument is read.
            if (MessageBox.Show("Should the frameworks rebuilded", "Build frameworks", MessageBoxButtons.YesNo) == DialogResult.No)
            {
                // Exit Application if user clicks no
                return;
            }
            
            // Arguments are positional; with fewer than four, an IndexOutOfRangeException is
            // thrown here before the build starts.
            string projectfilename = args[0];
            string outputdir = args[1];
            string targetdir = args[2];
            string buildersrcdir = args[3];
            string windir = Environment.GetEnvironmentVariable("windir");
            string msbuild = windir + @"\Microsoft.NET\Framework\v3.5\MSBuild.exe";
            // Quoting the project path keeps a path with spaces as one MSBuild argument.
            ProcessStartInfo startinfo = new ProcessStartInfo(msbuild, "\"" + projectfilename + "\"");
            startinfo.WindowStyle = ProcessWindowStyle.Normal;
            Process process = Process.Start(startinfo);
            Console.WriteLine("Compiling frameworks...Please wait about 5 to 10 minutes");
            // Blocks until the build exits, so the copy only sees output from a finished build;
            // a failed build copies nothing.
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                Console.WriteLine("Compiling frameworks failed with exit code " + process.ExitCode);
                return;
            }
            Console.WriteLine("Frameworks are compiled. start copy files");
            process.Close();
            process.Dispose();
            process = null;
            startinfo = null;
            GC.Collect();
            GC.Collect();
            Thread.Sleep(1000);
            // Only files directly in the directory are listed, not those in subdirectories.
            string[] files = Directory.GetFiles(buildersrcdir);
            foreach (string file in files)
            {

                FileInfo fileinfo = new FileInfo(file);
                // The name test is a substring match, so "a.dll.config" is copied as well as
                // "a.dll".
                string filename = fileinfo.Name;
                // only copy libraries to the target dir
                if (filename.Contains(".dll"))
                {
                    try
                    {
                        Console.WriteLine("copy: " + file + " to " + targetdir);
                        fileinfo.CopyTo(targetdir + @"\" + filename, true);
                    }
                    catch (Exception ex)
                    {
                        // A failed copy prints its message and the loop goes on with the next
                        // file.
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }
    }
}
