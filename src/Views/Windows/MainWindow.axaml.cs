using Ameko.ViewModels.Windows;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views.Windows;

public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
{
    public MainWindow()
    {
        InitializeComponent();

        this.WhenActivated(disposables =>
        {
            ViewModel?.QuitInteraction.RegisterHandler(context =>
            {
                Close();
                context.SetOutput(RxVoid.Default);
            }).DisposeWith(disposables);
            ViewModel?.ShowPackageManager.RegisterHandler(context =>
            {
                new PkgManWindow { DataContext = context.Input }.Show(this);
                context.SetOutput(RxVoid.Default);
            }).DisposeWith(disposables);
        });
    }
}
