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

