/*
 * Runs the package manager against a local server that serves a copy of the pkgrepo folder from a
 * temp directory. Installed scripts and settings live in an in-memory file system. xUnit builds a
 * new instance for every test, so each test gets its own copy, and Serve can rewrite served files
 * to offer a newer version or different metadata. A fresh PackageManager on the same file system
 * shows what was persisted.
 */
using System.IO.Abstractions.TestingHelpers;
using Ameko.ViewModels.Windows;
using Ameko.Views.Windows;
using Avalonia.Headless.XUnit;
using Holo.Configuration;
using Holo.Scripting;
using ReactiveUI.Primitives;

namespace Ameko.Tests;

/// <summary>
/// The package manager against the repository stand-in (stubs/pkgrepo, copied to a temp folder) served by python.
/// </summary>
public sealed class PackageManagerTests : IDisposable
{
    /// <summary>
    /// Each instance gets its own temp folder, which Dispose deletes.
    /// </summary>
    private readonly string _served = Directory.CreateTempSubdirectory("pkgrepo").FullName;
    private readonly StubServer _server;
    private readonly string _root;
    private readonly MockFileSystem _fs = new();
    /// <summary>
    /// Settings and installed scripts are looked up under this folder inside the in-memory file
    /// system.
    /// </summary>
    private readonly string _dir = GlobalConfiguration.Folder;

    public PackageManagerTests()
    {
        var stubs = StubServer.StubFolder("pkgrepo");
        foreach (var file in Directory.GetFiles(stubs, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(_served, Path.GetRelativePath(stubs, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }
        _server = new StubServer(_served);
        _root = _server.Url;
        // The only setting written is the base repository URL, which points at base.json on the
        // server.
        _fs.AddFile(Path.Combine(_dir, "pkgman.json"), $$"""{ "baseRepositoryUrl": "{{_root}}base.json" }""");
    }

    public void Dispose()
    {
        _server.Dispose();
        Directory.Delete(_served, true);
    }

    private string Script(string name) => _fs.File.ReadAllText(Path.Combine(_dir, "scripts", name + ".js"));

    /// <summary>
    /// Does a plain text replacement in the served copy; the next refresh sees the changed file.
    /// </summary>
    private void Serve(string file, string from, string to) =>
        File.WriteAllText(Path.Combine(_served, file), File.ReadAllText(Path.Combine(_served, file)).Replace(from, to));

    [AvaloniaFact]
    public async Task InstallPullsTheDependencyUpdateReplacesANewerVersionUninstallRemovesTheFile()
    {
        var vm = new PkgManWindowViewModel(new PackageManager(_fs));
        new PkgManWindow { DataContext = vm }.Show();
        await vm.RefreshCommand.Execute().ToTask();
        Assert.Equal(["Base", "Libraries"], vm.Repositories.Select(r => r.Name));
        var store = vm.PackageManager.StorePackages;
        Assert.Equal(["demo.linetools", "demo.karaoke", "demo.textutil"], store.Select(p => p.QualifiedName));

        vm.SelectedStorePackage = store[0];
        await vm.InstallCommand.Execute().ToTask();
        var installed = vm.PackageManager.InstalledPackages;
        // Installing demo.linetools also installed demo.textutil as its dependency, and both
        // script files hold the served code.
        Assert.Equal(["demo.linetools", "demo.textutil"], installed.Select(p => p.QualifiedName));
        Assert.Contains("split", Script("demo.linetools"));
        Assert.Contains("trim", Script("demo.textutil"));
        Assert.False(vm.CanUpdateAll);

        // Raising the version in sub.json and changing the script body makes only demo.textutil
        // updatable, which the asserts below check.
        Serve("sub.json", "\"1.0.0\"", "\"1.1.0\"");
        Serve("packages/demo.textutil.js", "trim", "strip");
        await vm.RefreshCommand.Execute().ToTask();
        vm.SelectedInstalledPackage = installed[1];
        Assert.True(installed[1].UpdateAvailable);
        Assert.False(installed[0].UpdateAvailable);
        Assert.True(vm.CanUpdate);
        Assert.True(vm.CanUpdateAll);
        await vm.UpdateCommand.Execute().ToTask();
        Assert.Equal(new Version(1, 1, 0), installed[1].Version);
        Assert.Contains("strip", Script("demo.textutil"));
        Assert.False(vm.CanUpdateAll);

        vm.SelectedInstalledPackage = installed[0];
        await vm.UninstallCommand.Execute().ToTask();
        Assert.False(_fs.File.Exists(Path.Combine(_dir, "scripts", "demo.linetools.js")));
        // A new PackageManager reading the same file system sees only the remaining package, at
        // its updated version.
        var restarted = new PackageManager(_fs).InstalledPackages.Single();
        Assert.Equal(("demo.textutil", new Version(1, 1, 0)), (restarted.QualifiedName, restarted.Version));
    }

    [AvaloniaFact]
    public async Task AnAddedRepositoryIsKeptAcrossStartsUntilRemoved()
    {
        var vm = new PkgManWindowViewModel(new PackageManager(_fs));
        await vm.RefreshCommand.Execute().ToTask();
        vm.AddRepoUrl = _root + "extra.json";
        await vm.AddRepoCommand.Execute().ToTask();
        Assert.Equal("", vm.AddRepoUrl);
        Assert.Contains(vm.PackageManager.StorePackages, p => p.QualifiedName == "extra.fade");

        vm = new PkgManWindowViewModel(new PackageManager(_fs));
        await vm.RefreshCommand.Execute().ToTask();
        Assert.Equal(["Base", "Libraries", "Extra"], vm.Repositories.Select(r => r.Name));
        vm.SelectedRepo = vm.Repositories[0];
        // IsSelected is false for the first repository and true for the added one, which
        // RemoveRepo then removes.
        Assert.False(vm.IsSelected);
        vm.SelectedRepo = vm.Repositories[2];
        Assert.True(vm.IsSelected);
        await vm.RemoveRepoCommand.Execute().ToTask();
        Assert.Equal(["Base", "Libraries"], vm.Repositories.Select(r => r.Name));
        // Removing it also clears the saved list, so the next start sees no added repositories.
        Assert.Empty(new PackageManager(_fs).RepositoryUrls);
    }

    [AvaloniaFact]
    public async Task AMissingDependencyInstallsNothingAndAnErrorUrlIsNotAdded()
    {
        // Rewrites base.json so that demo.karaoke depends on a package no repository lists.
        Serve("base.json", "\"url\": \"packages/demo.karaoke.js\"", "\"dependencies\": [\"demo.missing\"], \"url\": \"packages/demo.karaoke.js\"");
        var vm = new PkgManWindowViewModel(new PackageManager(_fs));
        await vm.RefreshCommand.Execute().ToTask();
        vm.SelectedStorePackage = vm.PackageManager.StorePackages.Single(p => p.QualifiedName == "demo.karaoke");
        await vm.InstallCommand.Execute().ToTask();
        Assert.Empty(vm.PackageManager.InstalledPackages);
        // Nothing is written at all; even the scripts folder is not created.
        Assert.False(_fs.Directory.Exists(Path.Combine(_dir, "scripts")));

        vm.AddRepoUrl = _root + "missing.json";
        await vm.AddRepoCommand.Execute().ToTask();
        // A failed add keeps the URL in the box and saves nothing.
        Assert.Equal(_root + "missing.json", vm.AddRepoUrl);
        Assert.Equal(2, vm.Repositories.Count);
        Assert.Empty(new PackageManager(_fs).RepositoryUrls);
    }
}
