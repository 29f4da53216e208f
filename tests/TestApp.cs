using Ameko;
using Avalonia;
using Avalonia.Headless;
using Xunit;
using ReactiveUI.Avalonia;

[assembly: AvaloniaTestApplication(typeof(Ameko.Tests.TestApp))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ameko.Tests;

/// <summary>
/// Starts the real application class headless, so tests open the real windows.
/// </summary>
public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions())
            .UseReactiveUI(_ => { });
}

/// <summary>
/// Lets the headless dispatcher run until windows have loaded and activated.
/// </summary>
public static class Ui
{
    public static void Pump()
    {
        for (var i = 0; i < 5; i++)
        {
            AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        }
    }

    /// <summary>Pumps until <paramref name="done"/> holds, for five seconds at most.</summary>
    public static void PumpUntil(Func<bool> done)
    {
        for (var i = 0; i < 100 && !done(); i++)
        {
            Thread.Sleep(50);
            Pump();
        }
    }
}


/// <summary>
/// Serves a folder over HTTP on a free port of 127.0.0.1 with python's http.server, as the
/// stand-in servers under stubs/ are served; stopped on dispose.
/// </summary>
public sealed class StubServer : IDisposable
{
    private readonly System.Diagnostics.Process _process;

    public StubServer(string folder)
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"http://127.0.0.1:{port}/";
        _process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("python3", $"-m http.server --bind 127.0.0.1 {port}")
        {
            WorkingDirectory = folder, RedirectStandardError = true, RedirectStandardOutput = true,
        })!;
        _process.BeginErrorReadLine();
        _process.BeginOutputReadLine();
        for (var i = 0; ; i++)
        {
            try { new System.Net.Sockets.TcpClient("127.0.0.1", port).Dispose(); break; }
            catch (System.Net.Sockets.SocketException) when (i < 100) { Thread.Sleep(100); }
        }
    }

    /// <summary>The server's address, ending in a slash.</summary>
    public string Url { get; }

    /// <summary>The folder stubs/<paramref name="name"/> of the checkout.</summary>
    public static string StubFolder(string name)
    {
        var root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs", name))) root = Path.GetDirectoryName(root)!;
        return Path.Combine(root, "stubs", name);
    }

    public void Dispose()
    {
        _process.Kill();
        _process.WaitForExit();
    }
}
