/*
 * Loads an M3U playlist from disk and turns the parse outcome into a WPF report. Choose shows the
 * file picker and yields a path or null. ReadAsync takes that path on a worker thread, checks size
 * and content, parses it, and packs an account, the report and any failure text into an
 * IptvFilePicked. Summary and ReasonText turn report counts and problem kinds into text. Build
 * lays these out as a summary line over a scrolling, capped list of problem rows, taking sizes,
 * margins and brushes from resource keys.
 */
using Renteno.Config;
using Renteno.Iptv;
using System.Windows;
using System.Windows.Controls;
using WpfBorder = System.Windows.Controls.Border;
using WpfTextBlock = System.Windows.Controls.TextBlock;

namespace Renteno.Views;

/// <summary>
/// Picks and reports the M3U file flow.
/// </summary>
public static class IptvFileReport
{
    /// <summary>
    /// A very long file can repeat the same problem many times over.
    /// The list is a preview, not the channels.
    /// </summary>
    public const int MaxRows = 500;

    /// <summary>The picker restricts to M3U; the file check repeats it.</summary>
    public static string? Choose(Window owner)
    {
        var ui = IptvFileStrings.Ui;
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            Title = ui.KindFile,
            Filter = $"{ui.FilterM3u} (*.m3u;*.m3u8)|*.m3u;*.m3u8|{ui.FilterAll} (*.*)|*.*",
            CheckFileExists = true,
            Multiselect = false,
        };
        // ShowDialog returns a nullable bool, so comparing with true treats both a cancel (false)
        // and no result (null) as no file chosen.
        return dialog.ShowDialog(owner) == true ? dialog.FileName : null;
    }

    /// <summary>Reads and parses off the dispatcher, because a large playlist is tens of thousands of lines.</summary>
    public static Task<IptvFilePicked> ReadAsync(string path, string name)
        => Task.Run(() =>
        {
            var ui = IptvFileStrings.Ui;
            try
            {
                // The size is checked before reading, so an oversized file is rejected without
                // loading it into memory; the limit is 8 × 1024 × 1024 = 8,388,608 bytes.
                if (new FileInfo(path).Length > 8L * 1024 * 1024)
                {
                    return new IptvFilePicked(null, null, ui.TooLarge);
                }
                var text = M3uFile.Decode(File.ReadAllBytes(path));
                var filename = Path.GetFileName(path).Trim();
                // Only the three listed errors reject the file; any other result of the check
                // falls through to parsing.
                switch (M3uFile.Check(filename, text))
                {
                    case M3uFileError.TooLarge:
                        return new(null, null, ui.TooLarge);
                    case M3uFileError.NotM3u:
                        return new(null, null, ui.NotM3u);
                    case M3uFileError.BadName:
                        return new(null, null, ui.ReadFailed);
                }
                var (catalogue, report) = M3uFile.Parse(text);
                // A blank name becomes null rather than an empty string, and a given name and the
                // file name are both trimmed.
                var account = new M3uFileAccount(string.IsNullOrWhiteSpace(name) ? null : name.Trim(), filename, text);
                // An empty catalogue yields the report with a failure text and no account, so the
                // caller can still show which lines failed.
                return catalogue.IsEmpty
                    ? new IptvFilePicked(null, report, IptvView.FailureText(IptvFailure.Empty))
                    : new IptvFilePicked(account, report, null);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or System.Security.SecurityException)
            {
                // Only file-access failures become the read-failed text; any other exception
                // faults the returned task.
                return new IptvFilePicked(null, null, ui.ReadFailed);
            }
        });

    public static string Summary(M3uReport report)
    {
        var ui = IptvFileStrings.Ui;
        // Entries and added counts always appear, while skipped and expiring are added only when
        // nonzero; for 120 entries, 118 added and 2 skipped, the result is three parts joined by a
        // middle dot.
        var parts = new List<string>
        {
            CategoryStrings.Plural(ui.Entries, report.Entries),
            CategoryStrings.Plural(ui.Added, report.Added),
        };
        if (report.Skipped > 0)
        {
            parts.Add(CategoryStrings.Plural(ui.Skipped, report.Skipped));
        }
        if (report.Expiring > 0)
        {
            parts.Add(CategoryStrings.Plural(ui.ExpiringCount, report.Expiring));
        }
        return string.Join(" · ", parts);
    }

    /// <summary>Missing and bad are what stop a channel playing; expiring only means it stops.</summary>
    public static string ReasonText(M3uProblem reason) => reason switch
    {
        M3uProblem.MissingUrl => IptvFileStrings.Ui.ReasonMissing,
        M3uProblem.BadUrl => IptvFileStrings.Ui.ReasonBad,
        _ => IptvFileStrings.Ui.ReasonExpiring,
    };

    public static FrameworkElement Build(M3uReport report, FrameworkElement scope)
    {
        var ui = IptvFileStrings.Ui;
        var panel = new StackPanel();
        var summary = new WpfTextBlock
        {
            Text = Summary(report),
            TextWrapping = TextWrapping.Wrap,
            FontWeight = FontWeights.SemiBold,
        };
        // Resource references make these values follow the resource dictionary, so a theme or size
        // change restyles the report without rebuilding it.
        summary.SetResourceReference(WpfTextBlock.FontSizeProperty, "Text.Body");
        summary.SetResourceReference(WpfTextBlock.ForegroundProperty, "Aura.Ink");
        panel.Children.Add(summary);

        // With no problems, the report is just the summary line and no list frame.
        if (report.Problems.Count == 0)
        {
            return panel;
        }

        var rows = new StackPanel();
        // The line column's width is App.xaml's Size.IptvReportLine; a missing key gives an auto
        // width, as GridLength refuses NaN.
        var lineWidth = scope.TryFindResource("Size.IptvReportLine") is double width ? new GridLength(width) : GridLength.Auto;
        // Each row is a three-column grid: the line number at the resource width, the name taking
        // the remaining space, and the reason sized to its text.
        foreach (var row in report.Problems.Take(MaxRows))
        {
            var grid = new System.Windows.Controls.Grid();
            grid.SetResourceReference(FrameworkElement.MarginProperty, "IptvReport.RowGap");
            grid.ColumnDefinitions.Add(new() { Width = lineWidth });
            grid.ColumnDefinitions.Add(new() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
            grid.Children.Add(Cell($"{IptvFileStrings.Format(ui.Line, row.Line)}", 0, "Aura.Ink3"));
            grid.Children.Add(Cell(string.IsNullOrWhiteSpace(row.Name) ? "—" : row.Name, 1, "Aura.Ink"));
            // Expiring rows get the softer Aura.Ink2 brush; missing and bad URLs use ErrorText.
            grid.Children.Add(Cell(ReasonText(row.Reason), 2, row.Reason == M3uProblem.Expiring ? "Aura.Ink2" : "ErrorText"));
            rows.Children.Add(grid);
        }
        // Past the cap, a single line counts what was left out; with 620 problems, 500 rows are
        // shown and the line reports 120 more.
        if (report.Problems.Count > MaxRows)
        {
            rows.Children.Add(Cell(IptvFileStrings.Format(ui.More, report.Problems.Count - MaxRows), -1, "Aura.Ink2"));
        }

        // Horizontal scrolling is off, so the rows are held to the frame's width and the cells'
        // ellipsis trimming takes effect instead of widening the list.
        var scroll = new System.Windows.Controls.ScrollViewer
        {
            Content = rows,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
        };
        scroll.SetResourceReference(System.Windows.Controls.Control.PaddingProperty, "IptvReport.ListPadding");
        scroll.SetResourceReference(FrameworkElement.MaxHeightProperty, "Size.IptvReportList");
        var frame = new WpfBorder { Child = scroll };
        frame.SetResourceReference(FrameworkElement.MarginProperty, "IptvReport.FrameMargin");
        frame.SetResourceReference(WpfBorder.BorderThicknessProperty, "IptvReport.FrameBorder");
        frame.SetResourceReference(WpfBorder.BackgroundProperty, "Aura.Surf");
        frame.SetResourceReference(WpfBorder.BorderBrushProperty, "Aura.GlassLine");
        frame.SetResourceReference(WpfBorder.CornerRadiusProperty, "Radius.Field");
        panel.Children.Add(frame);
        return panel;
    }

    /// <summary>
    /// Column 2 gets the reason margin. A negative column leaves the grid column unset, as for the
    /// overflow line placed straight in the row stack.
    /// </summary>
    private static WpfTextBlock Cell(string text, int column, string brush)
    {
        var cell = new WpfTextBlock { Text = text, TextTrimming = TextTrimming.CharacterEllipsis };
        cell.SetResourceReference(FrameworkElement.MarginProperty, column == 2 ? "IptvReport.ReasonGap" : "IptvReport.CellGap");
        cell.SetResourceReference(WpfTextBlock.FontSizeProperty, "Text.Hint");
        cell.SetResourceReference(WpfTextBlock.ForegroundProperty, brush);
        if (column >= 0)
        {
            System.Windows.Controls.Grid.SetColumn(cell, column);
        }
        return cell;
    }
}
