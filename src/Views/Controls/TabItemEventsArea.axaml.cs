/*
 * Links the events grid to the shown tab's workspace in both directions. Grid selection changes go
 * to the workspace through PushSelection, and workspace selection changes come back through
 * PullSelection. The shared _syncing flag keeps each direction from echoing into the other. Wire
 * runs through FollowViewModel for each view model the control is given. It returns one
 * MultipleDisposable holding every handler it hooks up, so a newer tab's wiring undoes the
 * previous one. It also copies grid font settings into resources and answers the view model's
 * clipboard and dialog interactions.
 */
using System.Collections.Specialized;
using Ameko.Messages;
using Ameko.ViewModels.Controls;
using Ameko.Views.Dialogs;
using AssCS;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input.Platform;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views.Controls;

/// <summary>
/// The events grid of a tab. Keeps the grid's selection and the workspace's in step, scrolls to
/// the event a <see cref="ScrollIntoViewMessage"/> names, and serves the view model's clipboard
/// and dialog requests.
/// </summary>
public partial class TabItemEventsArea : ReactiveUserControl<TabItemViewModel>
{
    /// <summary>
    /// Set while one side is being copied into the other, and also from Wire until its posted
    /// callback runs; both Push and Pull return at once while it is true.
    /// </summary>
    private bool _syncing;

    public TabItemEventsArea()
    {
        InitializeComponent();
        // PullSelection's own edits to the grid also raise this event; the _syncing guard drops
        // them.
        EventsGrid.SelectionChanged += (_, _) => PushSelection();
        // Ignored when no view model is set; otherwise every finished cell edit is committed to
        // the workspace.
        EventsGrid.CellEditEnded += (_, _) => ViewModel?.Workspace.Commit();

        this.FollowViewModel(Wire);
    }

    /// <summary>Follows the workspace of <paramref name="vm"/>, the tab shown now; undone when another tab is shown.</summary>
    private MultipleDisposable Wire(TabItemViewModel vm)
    {
        var disposables = new MultipleDisposable();
        var workspace = vm.Workspace;
        // The grid clears its selection as it takes this workspace's events: keep that from the
        // workspace, then show the workspace's selection.
        _syncing = true;
        // The reset and the pull are queued rather than run now, so the selection changes raised
        // while the grid loads the new items still meet _syncing and are dropped.
        Dispatcher.UIThread.Post(() => { _syncing = false; PullSelection(); });
        // Thickness(0, p) gives p above and below and nothing at the sides; both values are stored
        // as resources under these keys.
        vm.WhenAnyValue(x => x.Configuration.GridPadding, x => x.Configuration.GridFontSize, (p, f) => (p, f))
            .Subscribe(g => (Resources["GridCellPadding"], Resources["GridFontSize"]) = (new Thickness(0, g.p), g.f))
            .DisposeWith(disposables);

        // Held in a local so the very same delegate can be unhooked when the wiring is disposed.
        NotifyCollectionChangedEventHandler onSelection = (_, _) => PullSelection();
        workspace.SelectedEventCollection.CollectionChanged += onSelection;
        new ActionDisposable(() => workspace.SelectedEventCollection.CollectionChanged -= onSelection)
            .DisposeWith(disposables);

        // The bus is shared by all tabs; Contains drops messages about events of other documents.
        MessageBus.Current.Listen<ScrollIntoViewMessage>()
            .Subscribe(m =>
            {
                if (!workspace.Document.Events.Contains(m.Event)) return;
                EventsGrid.ScrollIntoView(m.Event, null);
            })
            .DisposeWith(disposables);

        // The interaction is answered with RxVoid even when no top level or clipboard is found.
        vm.CopyToClipboard.RegisterHandler(async context =>
        {
            if (TopLevel.GetTopLevel(this)?.Clipboard is { } clipboard)
                await clipboard.SetTextAsync(context.Input);
            context.SetOutput(RxVoid.Default);
        }).DisposeWith(disposables);

        vm.ReadClipboard.RegisterHandler(async context =>
        {
            var clipboard = TopLevel.GetTopLevel(this)?.Clipboard;
            // Answers null without a clipboard; otherwise it answers with whatever TryGetTextAsync
            // returns.
            context.SetOutput(clipboard is null ? null : await clipboard.TryGetTextAsync());
        }).DisposeWith(disposables);

        vm.ShowPasteOverDialog.RegisterDialog(this, input => new PasteOverDialog { ViewModel = input })
            .DisposeWith(disposables);
        vm.ShowStyleEditorDialog.RegisterDialog(this, input => new StyleEditorDialog { ViewModel = input })
            .DisposeWith(disposables);
        return disposables;
    }

    private void PushSelection()
    {
        if (_syncing || ViewModel is null) return;
        _syncing = true;
        // The active event is SelectedItem, or null when it is not an Event; the whole
        // multiselection is copied into a new list.
        ViewModel.Workspace.SetSelection(EventsGrid.SelectedItem as Event, EventsGrid.SelectedItems.OfType<Event>().ToList());
        _syncing = false;
    }

    private void PullSelection()
    {
        if (_syncing || ViewModel is null) return;
        _syncing = true;
        // Rebuilds the grid selection from scratch; each edit raises SelectionChanged, which
        // PushSelection ignores because _syncing is set.
        EventsGrid.SelectedItems.Clear();
        foreach (var e in ViewModel.Workspace.SelectedEventCollection)
            EventsGrid.SelectedItems.Add(e);
        if (ViewModel.Workspace.SelectedEvent is { } active)
        {
            // Keeps any item the grid already reports as current; the active event is only set
            // when there is none, but it is always scrolled to.
            EventsGrid.SelectedItem ??= active;
            EventsGrid.ScrollIntoView(active, null);
        }
        _syncing = false;
    }
}
