/*
 * Tests the updater end to end on a temporary app folder. Each test writes a zip package, a
 * manifest naming the package's SHA-256, and a signature made by the repository's signing script,
 * then builds arguments with Args and passes them to Run or UpdaterOptions.Parse. Success is
 * judged by SyneRex.exe, which starts as "old" and reads "new" once the package is applied.
 * Failures are judged by the exception type and a word in its message. RepositoryFile is shared
 * with SerialLinkTests to locate files under stubs.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Security.Cryptography;
using SyneRex.Updates;
using Xunit;

namespace SyneRex.Tests;

/// <summary>
/// Runs the updater as Program.Main joins it: UpdaterOptions.Parse, then UpdateEngine.RunAsync,
/// on a temporary app folder with a package signed by the stand-in key in stubs/.
/// </summary>
public sealed class UpdaterTests : IDisposable
{
    private readonly string appDir = Path.Combine(Path.GetTempPath(), "synerex-update-" + Guid.NewGuid().ToString("N"));
    private readonly string updatesDir;

    /// <summary>
    /// The app folder gets the empty synerex.root marker that --app-dir is checked against, the
    /// Updates folder the package must lie in, and the old executable.
    /// </summary>
    public UpdaterTests()
    {
        updatesDir = Path.Combine(appDir, "Updates");
        Directory.CreateDirectory(updatesDir);
        File.WriteAllText(Path.Combine(appDir, "synerex.root"), string.Empty);
        File.WriteAllText(Path.Combine(appDir, "SyneRex.exe"), "old");
    }

    public void Dispose() => Directory.Delete(appDir, true);

    [Fact]
    public void FullUpdateReplacesTheFiles()
    {
        string sha = WritePackage();
        // The $$$ raw string takes {{{ }}} as its interpolation holes, so the JSON braces stay
        // literal.
        WriteSignedManifest($$$"""{"latestVersion":"1.2.3","win10":{"sha256":"{{{sha}}}"}}""");

        // With no overrides the pid is int.MaxValue, which is above any Linux pid, so no running
        // process has it.
        Run(Args());

        Assert.Equal("new", File.ReadAllText(Path.Combine(appDir, "SyneRex.exe")));
        // The package entry Config/added.json creates a Config folder that the app did not have.
        Assert.Equal("added", File.ReadAllText(Path.Combine(appDir, "Config", "added.json")));
    }

    /// <summary>
    /// The host starts the updater, so the host is never the updater's child: the test's host is
    /// the orphaned background job of a shell, and its pid is what the shell prints.
    /// </summary>
    [Fact]
    public void WaitsForAHostThatIsNotItsChild()
    {
        string sha = WritePackage();
        WriteSignedManifest($$$"""{"latestVersion":"1.2.3","win10":{"sha256":"{{{sha}}}"}}""");
        Stopwatch watch = Stopwatch.StartNew();
        using Process shell = Process.Start(new ProcessStartInfo("sh", "-c \"sleep 2 >/dev/null & echo $!\"") { UseShellExecute = false, RedirectStandardOutput = true })!;
        string hostPid = shell.StandardOutput.ReadLine()!;

        Run(Args("--pid", hostPid));

        // Only waiting for the sleep to end can push the run past 2 s.
        Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(2), "the update ran while the host was still running");
        Assert.Equal("new", File.ReadAllText(Path.Combine(appDir, "SyneRex.exe")));
    }

    [Fact]
    public void BaseVersionChoosesTheMatchingDelta()
    {
        string sha = WritePackage();
        // The full package's hash is wrong, so only the delta's hash can let the update through.
        WriteSignedManifest($$$"""{"latestVersion":"1.2.3","win10":{"sha256":"00"},"win10Deltas":[{"fromVersion":"1.1.0","sha256":"00"},{"fromVersion":"v1.2.0","sha256":"{{{sha}}}"}]}""");

        // The entry written as v1.2.0 matches base 1.2.0, so the leading v is ignored.
        Run(Args("--base-version", "1.2.0"));
        Assert.Equal("new", File.ReadAllText(Path.Combine(appDir, "SyneRex.exe")));

        // No delta starts at 1.0, so the update is refused.
        Exception ex = Assert.Throws<InvalidOperationException>(() => Run(Args("--base-version", "1.0")));
        Assert.Contains("delta", ex.Message);
    }

    [Fact]
    public void RefusesTamperedManifestWrongHashAndUnnamedVersion()
    {
        string sha = WritePackage();
        WriteSignedManifest($$$"""{"latestVersion":"1.2.3","win10":{"sha256":"{{{sha}}}"}}""");
        // The manifest's latestVersion is 1.2.3, so asking for 1.2.4 fails.
        Assert.Contains("version", Assert.Throws<InvalidOperationException>(() => Run(Args("--version", "1.2.4"))).Message);

        WriteSignedManifest($$$"""{"latestVersion":"1.2.3","win10":{"sha256":"{{{sha}}}"}}""");
        // A single trailing space added after signing is enough for the signature check to fail.
        File.AppendAllText(Path.Combine(updatesDir, "manifest.json"), " ");
        Assert.Contains("signature", Assert.Throws<InvalidOperationException>(() => Run(Args())).Message);

        WriteSignedManifest($$$"""{"latestVersion":"1.2.3","win10":{"sha256":"{{{new string('0', 64)}}}"}}""");
        Assert.Contains("hash", Assert.Throws<InvalidOperationException>(() => Run(Args())).Message);
        // None of the three refused runs touched the app, since the executable still reads old.
        Assert.Equal("old", File.ReadAllText(Path.Combine(appDir, "SyneRex.exe")));
    }

    [Theory]
    [InlineData("--pid", "0", "process ID")]
    [InlineData("--app-dir", "{app}/Updates", "marker file")]
    [InlineData("--package", "{app}/SyneRex.exe", "inside the Updates")]
    [InlineData("--channel", "xp", "channel")]
    [InlineData("--base-version", "1.2.3", "base version")]
    public void OptionsRefuseInvalidArguments(string name, string value, string message)
    {
        WritePackage();
        // A signed empty manifest is enough here, because each case changes one argument and
        // expects the message to contain the given phrase.
        WriteSignedManifest("{}");

        // ThrowsAny accepts any exception type, since only the message is checked. {app} is
        // replaced with the temporary app folder.
        Exception ex = Assert.ThrowsAny<Exception>(() => UpdaterOptions.Parse(Args(name, value.Replace("{app}", appDir))));
        Assert.Contains(message, ex.Message);
    }

    [Theory]
    [InlineData("v1.2.3-rc1", "1.2.3")]
    [InlineData("1.203", "1.20.3")]
    [InlineData("7", "7.0")]
    [InlineData("1.2.3+build", "1.2.3")]
    public void UpdateVersionReadsItsForms(string text, string expected)
    {
        // The cases show a leading v and a -prerelease or +build suffix dropped, a lone major
        // number gaining minor 0, and 1.203 read as 1.20.3.
        Assert.True(UpdateVersion.TryParse(text, out Version version));
        Assert.Equal(new Version(expected), version);
    }

    private string[] Args(params string[] overrides)
    {
        List<string> args = new()
        {
            "--pid", int.MaxValue.ToString(), "--app-dir", appDir,
            "--package", Path.Combine(updatesDir, "package.zip"),
            "--manifest", Path.Combine(updatesDir, "manifest.json"),
            "--signature", Path.Combine(updatesDir, "manifest.json.sig"),
            "--channel", "win10", "--version", "1.2.3", "--silent", "true"
        };
        // Overrides come in name, value pairs. A name already present has its value replaced, and
        // a new name is appended with its value. An odd count throws when overrides[i + 1] is
        // read.
        for (int i = 0; i < overrides.Length; i += 2)
        {
            int at = args.IndexOf(overrides[i]);
            if (at < 0) args.AddRange(new[] { overrides[i], overrides[i + 1] });
            else args[at + 1] = overrides[i + 1];
        }

        return args.ToArray();
    }

    /// <summary>
    /// GetAwaiter().GetResult() rethrows the engine's own exception rather than an
    /// AggregateException, so Assert.Throws sees the InvalidOperationException.
    /// </summary>
    private static void Run(string[] args) =>
        new UpdateEngine(UpdaterOptions.Parse(args)).RunAsync(CancellationToken.None).GetAwaiter().GetResult();

    private string WritePackage()
    {
        string path = Path.Combine(updatesDir, "package.zip");
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            AddEntry(zip, "SyneRex.exe", "new");
            AddEntry(zip, "Config/added.json", "added");
        }

        using SHA256 sha = SHA256.Create();
        // The hash covers the whole zip file and is written as lowercase hex without separators,
        // the form the manifests carry.
        return BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(path))).Replace("-", string.Empty).ToLowerInvariant();
    }

    private static void AddEntry(ZipArchive zip, string name, string text)
    {
        using StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open());
        writer.Write(text);
    }

    /// <summary>
    /// Signs with the README's command, stubs/update-signing/sign-manifest.sh.
    /// </summary>
    private void WriteSignedManifest(string json)
    {
        string manifest = Path.Combine(updatesDir, "manifest.json");
        File.WriteAllText(manifest, json);
        using Process sign = Process.Start(new ProcessStartInfo("bash", $"\"{RepositoryFile("stubs/update-signing/sign-manifest.sh")}\" \"{manifest}\"") { UseShellExecute = false })!;
        // A signing failure, or a signing run longer than 30 s, fails the test here rather than
        // later as a signature error.
        Assert.True(sign.WaitForExit(30000) && sign.ExitCode == 0, "signing failed");
    }

    internal static string RepositoryFile(string relative)
    {
        // Climbs from the test binaries' folder to the first ancestor that holds a stubs
        // directory. If none is found, the path is taken relative to the current directory.
        DirectoryInfo? dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent;
        return Path.Combine(dir?.FullName ?? ".", relative);
    }
}
