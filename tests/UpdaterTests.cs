using System.Diagnostics;
using Xunit;

// Runs the updater as a user does, as a child process; one class, since all cases share the named mutex.
public class UpdaterTests
{
    readonly string dir = Directory.CreateTempSubdirectory().FullName;
    string Old => Path.Combine(dir, "app", "old.exe");
    string Download => Path.Combine(dir, "download");
    string Built => Path.Combine(dir, "app", "OCCT.exe");

    public UpdaterTests()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Old)!);
        File.WriteAllText(Old, "old build");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/new-build.sh"), Download);
    }

    static Process Start(params string[] args)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "OcctAutoUpdate.dll"));
        foreach (var arg in args) info.ArgumentList.Add(arg);
        return Process.Start(info)!;
    }

    // Holds the named mutex on its own thread, as a running instance does, until release is set.
    static void Hold(ManualResetEventSlim release, bool abandon)
    {
        var held = new ManualResetEventSlim();
        new Thread(() =>
        {
            using var mutex = new Mutex(false, "OCCTSingleInstanceMutex");
            // A case that failed may leave it abandoned; the wait still takes it.
            try { mutex.WaitOne(); } catch (AbandonedMutexException) { }
            held.Set();
            release.Wait();
            if (!abandon) mutex.ReleaseMutex();
        }) { IsBackground = true }.Start();
        held.Wait();
    }

    void AssertReplacedAndStarted(Process updater)
    {
        Assert.Equal($"new build started from {Built}", updater.StandardOutput.ReadToEnd().Trim());
        Assert.False(File.Exists(Old));
        Assert.False(File.Exists(Download));
    }

    void AssertUntouched(Process updater)
    {
        Assert.Empty(updater.StandardOutput.ReadToEnd());
        Assert.True(File.Exists(Old));
        Assert.True(File.Exists(Download));
        Assert.False(File.Exists(Built));
    }

    [Fact]
    public void ReplacesAndStarts() => AssertReplacedAndStarted(Start(Old, Download));

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WaitsForARunningInstance(bool abandon)
    {
        var release = new ManualResetEventSlim();
        Hold(release, abandon);
        var updater = Start(Old, Download);
        Thread.Sleep(1500);
        Assert.True(File.Exists(Old) && File.Exists(Download));
        release.Set();
        AssertReplacedAndStarted(updater);
    }

    [Fact]
    public void GivesUpWhileAnInstanceRuns()
    {
        var release = new ManualResetEventSlim();
        Hold(release, false);
        var updater = Start(Old, Download);
        var clock = Stopwatch.StartNew();
        Assert.True(updater.WaitForExit(20000));
        release.Set();
        Assert.InRange(clock.Elapsed.TotalSeconds, 9, 15);
        AssertUntouched(updater);
    }

    // The new build plays an instance that starts while the updater is still there: it pauses the updater, its
    // parent, for a second, and the test then looks for the mutex as that instance would.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NewBuildFindsTheMutexFree(bool abandoned)
    {
        File.WriteAllText(Download, "#!/bin/sh\nkill -STOP $PPID\necho paused\nsleep 1\nkill -CONT $PPID\n");
        var release = new ManualResetEventSlim();
        if (abandoned) Hold(release, true);
        var updater = Start(Old, Download);
        Thread.Sleep(abandoned ? 1500 : 0);
        release.Set();
        Assert.Equal("paused", updater.StandardOutput.ReadLine());
        using var mutex = new Mutex(false, "OCCTSingleInstanceMutex");
        var free = mutex.WaitOne(TimeSpan.Zero);
        if (free) mutex.ReleaseMutex();
        updater.WaitForExit();
        Assert.True(free);
    }

    [Theory]
    [InlineData]
    [InlineData("app/old.exe")]
    [InlineData("app/old.exe", "download", "download")]
    [InlineData("app/missing.exe", "download")]
    [InlineData("app/old.exe", "missing")]
    public void BadArgumentsEndAtOnce(params string[] names)
    {
        var updater = Start(names.Select(name => Path.Combine(dir, name)).ToArray());
        Assert.True(updater.WaitForExit(5000));
        AssertUntouched(updater);
    }
}
