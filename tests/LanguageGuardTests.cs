/*
 * Runs LanguageGuard.Initialize against a BepInEx root inside a fresh temp folder, which Dispose
 * deletes, and captures what it prints. Paths.BepInExRootPath is static, so it is set before every
 * run. The cases cover copies of the language assembly without the tested binary, a root with no
 * plugins folder, and a null root whose failure is printed rather than thrown.
 */
using System.IO;
using System.Linq;
using BepInEx;
using Xunit;

// The patcher, started as BepInEx's preloader starts it.
public sealed class LanguageGuardTests : System.IDisposable
{
    private readonly string game = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    private string Root => Path.Combine(game, "BepInEx");

    public void Dispose() => Directory.Delete(game, true);

    private string Initialize()
    {
        Paths.BepInExRootPath = Root;
        return Output.Of(LanguageGuard.Initialize);
    }

    [Fact]
    public void CopiesThatAreNotTheForkStayInPlace()
    {
        // Copies at three depths each hold their own path as content, so the asserts can tell none
        // was moved, replaced or swapped.
        string[] copies = { "plugins/R2API.Language.dll", "plugins/A/R2API.Language.dll", "plugins/A/B/R2API.Language.dll" };
        foreach (string copy in copies)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, copy)));
            File.WriteAllText(Path.Combine(Root, copy), copy);
        }

        Assert.Contains("Tested RENBEVIK binary not found; no changes.", Initialize());
        Assert.All(copies, copy => Assert.Equal(copy, File.ReadAllText(Path.Combine(Root, copy))));
        Assert.Equal(new[] { "plugins" }, Directory.GetFileSystemEntries(Root).Select(Path.GetFileName));
        Assert.Empty(LanguageGuard.TargetDLLs);
    }

    [Fact]
    public void NoPluginsFolderChangesNothing()
    {
        Directory.CreateDirectory(Root);
        // Without a plugins folder, nothing is printed and nothing is created.
        Assert.Equal("", Initialize());
        Assert.Empty(Directory.GetFileSystemEntries(Root));
    }

    [Fact]
    public void AFailureIsPrintedNotThrown()
    {
        Paths.BepInExRootPath = null;
        Assert.Contains("[RENBEVIK LanguageGuard] ERROR: ", Output.Of(LanguageGuard.Initialize));
    }
}
