using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views;

/// <summary>
/// Wires a view that shows one view model after another (the tabs share one content view) to the
/// view model it shows now.
/// </summary>
public static class ViewModelWiring
{
    /// <summary>
    /// While <paramref name="view"/> is active, runs <paramref name="wire"/> for each view model it is
    /// given, undoing the wiring of the one before.
    /// </summary>
    public static void FollowViewModel<T>(this ReactiveUserControl<T> view, Func<T, IDisposable> wire) where T : class =>
        view.WhenActivated(activation =>
        {
            var wiring = new SwapDisposable().DisposeWith(activation);
            view.WhenAnyValue(x => x.ViewModel)
                .Subscribe(vm => wiring.Disposable = vm is null ? null : wire(vm))
                .DisposeWith(activation);
        });
}
