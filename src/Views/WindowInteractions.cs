using Avalonia;
using Avalonia.Controls;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.Views;

/// <summary>
/// Answers a view model's interaction with a window made for its input, owned by the window that
/// holds the view registering it.
/// </summary>
public static class WindowInteractions
{
    /// <summary>Shows the window as a dialog; the message it closes with is the answer.</summary>
    public static IDisposable RegisterDialog<TInput, TResult>(
        this Interaction<TInput, TResult?> interaction, Visual view, Func<TInput, Window> create) =>
        interaction.RegisterHandler(async context =>
            context.SetOutput(await create(context.Input).ShowDialog<TResult?>(Owner(view))));

    /// <summary>Shows the window as a dialog and answers once it is closed.</summary>
    public static IDisposable RegisterDialogUntilClosed<TInput>(
        this Interaction<TInput, RxVoid> interaction, Visual view, Func<TInput, Window> create) =>
        interaction.RegisterHandler(async context =>
        {
            await create(context.Input).ShowDialog(Owner(view));
            context.SetOutput(RxVoid.Default);
        });

    /// <summary>Opens the window beside its owner and answers at once.</summary>
    public static IDisposable RegisterWindow<TInput>(
        this Interaction<TInput, RxVoid> interaction, Visual view, Func<TInput, Window> create) =>
        interaction.RegisterHandler(context =>
        {
            create(context.Input).Show(Owner(view));
            context.SetOutput(RxVoid.Default);
        });

    private static Window Owner(Visual view) => (Window)TopLevel.GetTopLevel(view)!;
}
