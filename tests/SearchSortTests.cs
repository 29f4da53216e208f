/*
 * Drives the view models of the search, select and sort dialogs against one open subtitle. The
 * tests check the workspace selection, the MessageBus scroll messages, the main window's grid and
 * the saved file. Open parses Five from a mock file system, opens it as the selected tab and
 * returns a snapshot list of its events, so tests can compare events by identity after reordering.
 * Texts reads the current event order as the first four characters of each stripped text. The
 * dialog view models receive the ProjectProvider rather than a workspace.
 */
using System.IO.Abstractions.TestingHelpers;
using Ameko.DataModels;
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using Ameko.ViewModels.Windows;
using Ameko.Views.Dialogs;
using AssCS;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.Tests;

public class SearchSortTests
{
    /// <summary>
    /// Five events chosen for sort keys and search: two Sign-style lines, one Comment line,
    /// overlapping times, two Alice actor lines and an override tag that splits "Fine thanks".
    /// Their stripped openings are Good, Bake, How, Fine and Appl.
    /// </summary>
    private const string Five = """
        [Script Info]
        ScriptType: v4.00+

        [Events]
        Format: Layer, Start, End, Style, Name, MarginL, MarginR, MarginV, Effect, Text
        Dialogue: 0,0:00:01.00,0:00:02.00,Default,Alice,0,0,0,,Good morning
        Dialogue: 0,0:00:03.00,0:00:04.00,Sign,,0,0,0,,Bakery sign
        Comment: 0,0:00:05.00,0:00:09.00,Default,Bob,0,0,0,,How are you
        Dialogue: 0,0:00:07.00,0:00:08.00,Default,Alice,0,0,0,,{\i1}Fine{\i0} thanks, the apple pie
        Dialogue: 0,0:00:02.00,0:00:10.00,Sign,,0,0,0,,Apple store
        """;

    private static (MainWindowViewModel Vm, MockFileSystem Fs, IList<Event> Events) Open()
    {
        var fs = new MockFileSystem();
        fs.AddFile("/subs/five.ass", new MockFileData(Five));
        var vm = new MainWindowViewModel(fs);
        vm.OpenSubtitle("/subs/five.ass");
        return (vm, fs, vm.SelectedTab!.Workspace.Document.Events.ToList());
    }

    private static string Texts(MainWindowViewModel vm) =>
        string.Join("|", vm.SelectedTab!.Workspace.Document.Events.Select(e => e.GetStrippedText()[..4]));

    [AvaloniaFact]
    public void FindSelectsTheNextMatchScrollsToItAndWraps()
    {
        var (vm, fs, events) = Open();
        var ws = vm.SelectedTab!.Workspace;
        var search = new SearchDialogViewModel(null, null, fs, vm.ProjectProvider) { Query = "apple" };
        var scrolled = new List<Event>();
        // Each successful find posts a ScrollIntoViewMessage, collected here to check the order of
        // scrolls.
        using var _ = MessageBus.Current.Listen<ScrollIntoViewMessage>().Subscribe(m => scrolled.Add(m.Event));

        // The match ignores case and continues after the current match. Events 3 and 4 contain
        // "apple" and "Apple", and a third find wraps back to event 3.
        search.FindCommand.Execute().Subscribe();
        Assert.Same(events[3], ws.SelectedEvent);
        Assert.Equal([events[3]], ws.SelectedEventCollection);
        search.FindCommand.Execute().Subscribe();
        Assert.Same(events[4], ws.SelectedEvent);
        search.FindCommand.Execute().Subscribe();
        Assert.Same(events[3], ws.SelectedEvent);
        Assert.Equal([events[3], events[4], events[3]], scrolled);

        // A query with no match leaves the selection where it was.
        search.Query = "nowhere";
        search.FindCommand.Execute().Subscribe();
        Assert.Same(events[3], ws.SelectedEvent);
    }

    [Fact]
    public void TheStrippedFilterIgnoresOverrideTags()
    {
        var (vm, fs, events) = Open();
        var ws = vm.SelectedTab!.Workspace;
        var search = new SearchDialogViewModel(null, null, fs, vm.ProjectProvider) { Query = "Fine thanks" };

        // In the raw text the tags split "Fine" from " thanks", so the default filter finds
        // nothing and the selection stays on the first event.
        search.FindCommand.Execute().Subscribe();
        Assert.Same(events[0], ws.SelectedEvent);
        search.Filter = SearchFilter.StrippedText;
        search.FindCommand.Execute().Subscribe();
        Assert.Same(events[3], ws.SelectedEvent);
        // Tag contents are invisible to the stripped filter, so "i1" finds no line.
        search.Query = "i1";
        search.FindCommand.Execute().Subscribe();
        Assert.Same(events[3], ws.SelectedEvent);
        search.Filter = SearchFilter.Actor;
        // The actor filter matches "Bob" from a lower-case query and includes the Comment line.
        search.Query = "bob";
        search.FindCommand.Execute().Subscribe();
        Assert.Same(events[2], ws.SelectedEvent);
    }

    [AvaloniaFact]
    public void SelectChoosesEveryMatchOrNoneAndTheGridOfASecondTabShowsIt()
    {
        var (vm, fs, _) = Open();
        var window = new Views.Windows.MainWindow { ViewModel = vm };
        window.Show();
        Ui.Pump();
        // A second tab with the same content is opened after the window shows, so the grid check
        // below covers the grid bound to the newer tab.
        fs.AddFile("/subs/six.ass", new MockFileData(Five));
        vm.OpenSubtitle("/subs/six.ass");
        Ui.Pump();
        var ws = vm.SelectedTab!.Workspace;
        var events = ws.Document.Events.ToList();
        var select = new SelectDialogViewModel(null, null, fs, vm.ProjectProvider) { Query = "Sign", Filter = SearchFilter.Style };

        // Style "Sign" matches events 1 and 4. Both are selected, and the first becomes the
        // selected event.
        select.SelectCommand.Execute().Subscribe();
        Assert.Equal([events[1], events[4]], ws.SelectedEventCollection);
        Assert.Same(events[1], ws.SelectedEvent);
        Ui.Pump();
        var grid = window.GetVisualDescendants().OfType<DataGrid>().Single(g => g.Name == "EventsGrid");
        // The DataGrid must mirror the workspace's whole selection collection, not only its single
        // selected event.
        Assert.Equal([events[1], events[4]], grid.SelectedItems.Cast<Event>());

        // A query matching nothing clears both the selection collection and the selected event.
        select.Query = "zzz";
        select.SelectCommand.Execute().Subscribe();
        Assert.Empty(ws.SelectedEventCollection);
        Assert.Null(ws.SelectedEvent);
    }

    [AvaloniaFact]
    public void SortLinesFromTheMenuReordersTheGridAndSaveWritesTheOrder()
    {
        var (vm, fs, _) = Open();
        var window = new Views.Windows.MainWindow { ViewModel = vm };
        window.Show();
        Ui.Pump();
        vm.ShowSortDialog.RegisterHandler(c =>
        {
            // Style descending, then start descending. The Sign lines come first, Bakery at 3 s
            // before Apple at 2 s, then the Default lines by falling start: Fine at 7 s, How at 5
            // s and Good at 1 s.
            c.Input.Option = SearchFilter.Style;
            c.Input.Option2 = SearchFilter.Start;
            c.Input.Descending = c.Input.Descending2 = true;
            c.Input.SortCommand.Execute().Subscribe(c.SetOutput);
        });

        vm.SortLinesCommand.Execute(null);

        Assert.Equal("Bake|Appl|Fine|How |Good", Texts(vm));
        Ui.Pump();
        // Only visible rows are compared, ordered by their top edge, so the check follows what the
        // grid draws.
        var rows = window.GetVisualDescendants().OfType<DataGridRow>().Where(r => r.IsVisible).OrderBy(r => r.Bounds.Top);
        Assert.Equal("Bake|Appl|Fine|How |Good", string.Join("|", rows.Select(r => ((Event)r.DataContext!).GetStrippedText()[..4])));
        Assert.False(vm.SelectedTab!.Workspace.IsSaved);
        vm.SaveSubtitleCommand.Execute(null);
        var saved = Document.Parse(fs.File.ReadAllText("/subs/five.ass"));
        Assert.Equal(["Bakery sign", "Apple store", "Good morning"], saved.Events.Where((_, i) => i is 0 or 1 or 4).Select(e => e.Text));
    }

    [Fact]
    public void SortKeysTiesAndDirections()
    {
        var (vm, fs, _) = Open();
        var sort = new SortDialogViewModel(null, null, fs, vm.ProjectProvider) { Option = SearchFilter.Style };

        sort.SortCommand.Execute().Subscribe();
        Assert.Equal("Good|How |Fine|Bake|Appl", Texts(vm)); // no second key: ties keep their order
        // With end descending as the second key, the Default ends of 9, 8 and 2 s give How, Fine,
        // Good, and the Sign ends of 10 and 4 s give Apple, Bakery.
        sort.Option2 = SearchFilter.End;
        sort.Descending2 = true;
        sort.SortCommand.Execute().Subscribe();
        Assert.Equal("How |Fine|Good|Appl|Bake", Texts(vm));
        // Comment descending puts the one Comment line, How, first. The rest follow by rising
        // start at 1, 2, 3 and 7 s.
        sort.Option = SearchFilter.Comment;
        sort.Option2 = SearchFilter.Start;
        sort.Descending = true;
        sort.Descending2 = false;
        sort.SortCommand.Execute().Subscribe();
        Assert.Equal("How |Good|Appl|Bake|Fine", Texts(vm));
    }

    [AvaloniaFact]
    public void RadioButtonsAndTheFilterFollowEachOther()
    {
        var (vm, fs, _) = Open();
        var search = new SearchDialogViewModel(null, null, fs, vm.ProjectProvider);
        var dialog = new SearchDialog { ViewModel = search };
        dialog.Show();
        Ui.Pump();
        var radios = dialog.GetVisualDescendants().OfType<RadioButton>().ToList();

        // Of the five radio buttons, only the first, the default filter, starts checked.
        Assert.Equal([true, false, false, false, false], radios.Select(r => r.IsChecked == true));
        // Checking the third radio sets the Style filter, and setting Effect in the view model
        // checks the fifth radio and unchecks the third, so the binding runs both ways.
        radios[2].IsChecked = true;
        Assert.Equal(SearchFilter.Style, search.Filter);
        search.Filter = SearchFilter.Effect;
        Assert.True(radios[4].IsChecked);
        Assert.False(radios[2].IsChecked);
        dialog.Close();

        var sortDialog = new SortDialog { ViewModel = new SortDialogViewModel(null, null, fs, vm.ProjectProvider) };
        sortDialog.Show();
        Ui.Pump();
        // The sort dialog has one radio group per sort key, each with one option checked.
        Assert.Equal(2, sortDialog.GetVisualDescendants().OfType<RadioButton>().Count(r => r.IsChecked == true));
        sortDialog.Close();
    }
}
