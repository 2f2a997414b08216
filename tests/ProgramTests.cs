/*
 * Runs the TutorialFileCopy program end to end against a scratch MSBuild project in a temporary
 * directory. Run calls its Main through reflection, answers its dialog with Yes or No, and
 * captures the console output, and the tests then check which files are in src and the target
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class ProgramTests
{
    /// <summary>
    /// A random temporary path, so each test instance works in its own directory.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    // A framework project whose Build compiles a.dll and b.dll into src, beside a file that is no library.
    public ProgramTests()
    {
        Directory.CreateDirectory(dir + "/src");
        Directory.CreateDirectory(dir + "/target");
        File.WriteAllText(dir + "/src/notes.txt", "");
        File.WriteAllText(dir + "/a.cs", "class A {}");
        File.WriteAllText(dir + "/fw.proj", @"<Project xmlns='http://schemas.microsoft.com/developer/msbuild/2003'><Target Name='Build'>
  <Csc Sources='a.cs' TargetType='library' OutputAssembly='src/a.dll' />
  <Csc Sources='a.cs' TargetType='library' OutputAssembly='src/b.dll' />
</Target></Project>");
    }

    // Runs Main on an STA thread, answers its dialog through Windows Forms, and returns what it printed.
    string Run(DialogResult answer, string target)
    {
        var output = new StringWriter();
        var stdout = Console.Out;
        // Idle fires while the modal dialog pumps messages, and setting DialogResult on the open
        // form closes it with the chosen answer.
        EventHandler click = (s, e) => { if (Application.OpenForms.Count > 0) Application.OpenForms[0].DialogResult = answer; };
        var thread = new Thread(() =>
        {
            Application.Idle += click;
            Console.SetOut(output);
            Assembly.Load("TutorialFileCopy").GetType("TutorialFileCopy.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new[] { dir + "/fw.proj", dir + "/out", dir + target, dir + "/src" } });
        });
        // Windows Forms dialogs need a single-threaded apartment.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        // Idle is a static event, so the handler is detached before the next run.
        Application.Idle -= click;
        Console.SetOut(stdout);
        return output.ToString();
    }

    /// <summary>
    /// Sorting the names keeps the array comparisons independent of directory order.
    /// </summary>
    string[] Files(string sub) => Directory.GetFiles(dir + sub).Select(Path.GetFileName).OrderBy(n => n).ToArray();

    [Fact]
    public void NoEndsWithoutBuildingOrCopying()
    {
        Assert.Equal("", Run(DialogResult.No, "/target"));
        Assert.Equal(new[] { "notes.txt" }, Files("/src"));
        Assert.Empty(Files("/target"));
    }

    [Fact]
    public void YesBuildsThenCopiesOnlyLibrariesAndGoesOnPastFailedCopies()
    {
        Run(DialogResult.Yes, "/target");
        Assert.Equal(new[] { "a.dll", "b.dll" }, Files("/target"));

        // Copying into a folder that does not exist makes both copies fail, and each failure
        // should still print its copy line and its error.
        string[] lines = Run(DialogResult.Yes, "/missing").Split('\n');
        Assert.Equal(2, lines.Count(l => l.StartsWith("copy: ")));
        Assert.Equal(2, lines.Count(l => l.StartsWith("Could not find a part of the path")));

        // Leaving the class unclosed stops the compile, so no file should be copied.
        File.WriteAllText(dir + "/a.cs", "class A {");
        Assert.DoesNotContain("copy: ", Run(DialogResult.Yes, "/target"));
    }
}
