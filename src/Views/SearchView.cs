using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Network;
using Renteno.Storage;
using Renteno.ViewModels;

namespace Renteno.Views;

/// <summary>
/// The Search page: a box that searches the active IPTV account's catalogue as the user types, its
/// results drawn as IPTV cards that open the title's page.
/// </summary>
public class SearchView : UserControl
{
    private readonly TextBox _box = new();
    private readonly TextBlock _empty = new() { Text = Localized.Ui.IptvEmpty, Margin = new(0, 16, 0, 0) };
    private readonly WrapPanel _cards = new() { Margin = new(0, 16, 0, 0) };
    /// <summary>The catalogue load this visit started, when nothing was cached; one a visit.</summary>
    private Task? _load;

    public SearchView()
    {
        string title = MenuLockStrings.Ui.SearchHeader;
        _box.Style = (Style)FindResource("IptvTextBox");
        AutomationProperties.SetName(_box, title);
        _box.TextChanged += (_, _) => Search();
        var page = new StackPanel { Margin = AuraLayout.PagePadding };
        page.Children.Add(new TextBlock { Text = title, FontSize = 28, FontWeight = FontWeights.SemiBold, Margin = new(0, 0, 0, 16) });
        page.Children.Add(_box);
        page.Children.Add(_empty);
        page.Children.Add(_cards);
        Content = new ScrollViewer { Content = page, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        // Drawn again on every Loaded, because stars, progress and locks changed while away are not heard.
        Loaded += (_, _) => { FavoritesStore.Changed += OnFavoriteChanged; _load = null; Search(); };
        Unloaded += (_, _) => FavoritesStore.Changed -= OnFavoriteChanged;
    }

    /// <summary>
    /// Draws the results for the box's text; with no IPTV account, or no result, says so. With no
    /// catalogue cached it starts the load and draws again, for the text then in the box, once it lands.
    /// </summary>
    private void Search()
    {
        IptvAccount? account = IptvStore.Account;
        if (account is not null && _load is null && IptvRepository.CachedFor(account) is null)
            _load = SearchResults.Load(account).ContinueWith(_ => Search(), TaskScheduler.FromCurrentSynchronizationContext());
        List<IptvItem>? found = account is null ? [] : SearchResults.For(account, _box.Text);
        _cards.Children.Clear();
        foreach (IptvItem item in found ?? [])
            _cards.Children.Add(new ContentControl
            {
                Content = IptvCards.Card(account!, item, () => IptvCards.OpenDetail(account!, item)),
                Width = AuraLayout.CardWidth,
                Margin = new(0, 0, AuraLayout.CardGap, AuraLayout.CardRowGap),
            });
        _empty.Visibility = found is { Count: 0 } ? Visibility.Visible : Visibility.Collapsed;
    }

    private void OnFavoriteChanged(string id, bool isFavorite)
    {
        foreach (CardVM card in _cards.Children.OfType<ContentControl>().Select(c => (CardVM)c.Content))
            if (card.Item.ImdbId == id) card.IsFavorite = isFavorite;
    }
}
