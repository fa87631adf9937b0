/*
 * Picks one immutable Strings row for the whole UI: Ui looks up AppConfig.DeviceLocale in a static
 * table and returns the English row when that code is missing. DeviceLocale is read once, when
 * AppConfig is first used, so every read of Ui in a run returns the same row object, and a change
 * of system language shows only after a restart. The table holds only en and tr rows. A device in
 * any other language, even one NavStrings has labels for such as German, gets these shared strings
 * in English beside its own rail labels.
 */
using System.Collections.Generic;

namespace Renteno.Config;

/// <summary>
/// The shared UI strings, one Strings row per language code, read through Ui.
/// </summary>
public static class Localized
{
    /// <summary>
    /// The lookup is exact and case-sensitive, because the dictionary uses the default string
    /// comparer, so only "en" or "tr" as written match. A Turkish UI culture gives "tr", and Ui
    /// yields the row whose Cancel is "İptal". For French, "fr" is absent, so the "en" row with
    /// Cancel "Cancel" comes back. Table["en"] throws KeyNotFoundException if the English row is
    /// ever removed.
    /// </summary>
    public static Strings Ui =>
        Table.TryGetValue(AppConfig.DeviceLocale, out var found) ? found : Table["en"];

    /// <summary>
    /// Keys are lowercase two-letter codes that must equal the value DeviceLocale yields. Every
    /// entry must set all required members or the initializer will not compile, so adding a member
    /// means filling it in for each language here.
    /// </summary>
    private static readonly Dictionary<string, Strings> Table = new()
    {
        ["en"] = new()
        {
            AnimeSeasonOne = "{0} season",
            AnimeSeasonMany = "{0} seasons",
            AnimeEpisodeOne = "{0} episode",
            AnimeEpisodeMany = "{0} episodes",
            AspectFit = "Fit",
            AspectFill = "Fill",
            AspectStretch = "Stretch",
            Cancel = "Cancel",
            ChangePin = "Change PIN",
            EditMenu = "Edit menu",
            EditMenuHint = "Reorder, hide or lock the menu items",
            FavoriteAnime = "Favorite anime",
            FavoriteChannels = "Favorite channels",
            FavoriteMovies = "Favorite movies",
            FavoriteSeries = "Favorite series",
            FavoriteShort = "Favorite shorts",
            IptvAll = "All",
            IptvChannels = "Channels",
            IptvChecking = "Checking…",
            IptvConnect = "Connect",
            IptvEmpty = "Nothing to show here",
            IptvFailAuth = "Wrong username or password.",
            IptvFailEmpty = "The provider sent nothing to list.",
            IptvFailExpired = "This IPTV subscription has expired.",
            IptvFailNetwork = "Could not reach the provider. Check the address and your connection.",
            IptvFavorites = "Favorites",
            IptvFieldM3u = "M3U link",
            IptvFieldPassword = "Password",
            IptvFieldServer = "Server address",
            IptvFieldUsername = "Username",
            IptvFillEveryField = "Fill in every field.",
            IptvLoading = "Loading channels…",
            IptvManualBody = "Enter the details your IPTV provider gave you.",
            IptvManualTitle = "Add an IPTV account",
            IptvTabLive = "Live",
            IptvTabMovies = "Movies",
            IptvTabSeries = "Series",
            LabelAspect = "Aspect ratio",
            LoadFailed = "Could not load",
            PinConfirm = "Enter the new PIN again",
            PinEnter = "Enter your PIN",
            PinEnterNew = "Enter a new PIN",
            PinMismatch = "The PINs do not match. Try again.",
            PinWrong = "Wrong PIN",
            Play = "Play",
            ResetMenu = "Reset",
            Retry = "Retry",
            SectionContinue = "Continue watching",
            SetPin = "Set PIN",
            SettingsLibraryOrder = "Library order",
            SettingsLibraryOrderHint = "Reorder or hide the sections of your library",
            SettingsStartPage = "Start page",
            StartPageAuto = "Automatic",
            StartPageAutoHint = "The page the app opens on; Automatic picks it for you",
            StartupOfflineBody = "Check your internet connection and try again.",
            StartupOfflineTitle = "No internet connection",
            StartupServerBody = "Our server is not answering right now. Please try again in a moment.",
            StartupServerTitle = "Server unavailable",
            StartupTelegram = "Telegram channel",
            TryLater = "Try again later",
            Unlock = "Unlock",
        },
        ["tr"] = new()
        {
            AnimeSeasonOne = "{0} sezon",
            AnimeSeasonMany = "{0} sezon",
            AnimeEpisodeOne = "{0} bölüm",
            AnimeEpisodeMany = "{0} bölüm",
            AspectFit = "Sığdır",
            AspectFill = "Doldur",
            AspectStretch = "Uzat",
            Cancel = "İptal",
            ChangePin = "PIN'i değiştir",
            EditMenu = "Menüyü düzenle",
            EditMenuHint = "Menü öğelerini sırala, gizle veya kilitle",
            FavoriteAnime = "Favori animeler",
            FavoriteChannels = "Favori kanallar",
            FavoriteMovies = "Favori filmler",
            FavoriteSeries = "Favori diziler",
            FavoriteShort = "Favori Short'lar",
            IptvAll = "Tümü",
            IptvChannels = "Kanallar",
            IptvChecking = "Kontrol ediliyor…",
            IptvConnect = "Bağlan",
            IptvEmpty = "Burada gösterilecek bir şey yok",
            IptvFailAuth = "Kullanıcı adı veya şifre yanlış.",
            IptvFailEmpty = "Sağlayıcı listelenecek bir şey göndermedi.",
            IptvFailExpired = "Bu IPTV aboneliğinin süresi dolmuş.",
            IptvFailNetwork = "Sağlayıcıya ulaşılamadı. Adresi ve bağlantını kontrol et.",
            IptvFavorites = "Favoriler",
            IptvFieldM3u = "M3U bağlantısı",
            IptvFieldPassword = "Şifre",
            IptvFieldServer = "Sunucu adresi",
            IptvFieldUsername = "Kullanıcı adı",
            IptvFillEveryField = "Her alanı doldur.",
            IptvLoading = "Kanallar yükleniyor…",
            IptvManualBody = "IPTV sağlayıcının verdiği bilgileri gir.",
            IptvManualTitle = "IPTV hesabı ekle",
            IptvTabLive = "Canlı",
            IptvTabMovies = "Filmler",
            IptvTabSeries = "Diziler",
            LabelAspect = "En boy oranı",
            LoadFailed = "Yüklenemedi",
            PinConfirm = "Yeni PIN'i tekrar gir",
            PinEnter = "PIN'ini gir",
            PinEnterNew = "Yeni bir PIN gir",
            PinMismatch = "PIN'ler eşleşmiyor. Tekrar dene.",
            PinWrong = "Yanlış PIN",
            Play = "Oynat",
            ResetMenu = "Sıfırla",
            Retry = "Tekrar dene",
            SectionContinue = "İzlemeye devam et",
            SetPin = "PIN belirle",
            SettingsLibraryOrder = "Kitaplık sırası",
            SettingsLibraryOrderHint = "Kitaplığının bölümlerini sırala veya gizle",
            SettingsStartPage = "Açılış sayfası",
            StartPageAuto = "Otomatik",
            StartPageAutoHint = "Uygulamanın açıldığı sayfa; Otomatik senin için seçer",
            StartupOfflineBody = "İnternet bağlantını kontrol edip tekrar dene.",
            StartupOfflineTitle = "İnternet bağlantısı yok",
            StartupServerBody = "Sunucumuz şu anda yanıt vermiyor. Lütfen birazdan tekrar dene.",
            StartupServerTitle = "Sunucuya ulaşılamıyor",
            StartupTelegram = "Telegram kanalı",
            TryLater = "Daha sonra tekrar dene",
            Unlock = "Kilidi aç",
        },
    };
}

/// <summary>
/// The labels, prompts and messages shared across screens. AnimeSeasonOne/Many and
/// AnimeEpisodeOne/Many are string.Format patterns whose {0} is the count.
/// </summary>
public sealed record Strings
{
    /// <summary>
    /// The one and many forms are separate members, so a language can word them differently.
    /// English does ("{0} season" against "{0} seasons"). The Turkish row gives both the same
    /// pattern, so either choice reads alike there. Formatting "{0} seasons" with 3 gives "3
    /// seasons".
    /// </summary>
    public required string AnimeSeasonOne { get; init; }
    public required string AnimeSeasonMany { get; init; }
    /// <summary>
    /// Episodes are split the same way: English has "{0} episode" and "{0} episodes", and Turkish
    /// has "{0} bölüm" for both. A pattern naming any placeholder other than {0} makes
    /// string.Format throw FormatException when it is given only the count.
    /// </summary>
    public required string AnimeEpisodeOne { get; init; }
    public required string AnimeEpisodeMany { get; init; }
    public required string AspectFit { get; init; }
    public required string AspectFill { get; init; }
    public required string AspectStretch { get; init; }
    public required string Cancel { get; init; }
    public required string ChangePin { get; init; }
    public required string EditMenu { get; init; }
    public required string EditMenuHint { get; init; }
    /// <summary>
    /// There is one favourites heading for each rail section from Movies to Short, plus
    /// FavoriteChannels. The rail names themselves live in NavStrings, so renaming a section there
    /// leaves its heading here unchanged.
    /// </summary>
    public required string FavoriteAnime { get; init; }
    public required string FavoriteChannels { get; init; }
    public required string FavoriteMovies { get; init; }
    public required string FavoriteSeries { get; init; }
    public required string FavoriteShort { get; init; }
    public required string IptvAll { get; init; }
    public required string IptvChannels { get; init; }
    /// <summary>
    /// IptvChecking and IptvLoading end in the single ellipsis character, not three full stops, in
    /// both rows.
    /// </summary>
    public required string IptvChecking { get; init; }
    public required string IptvConnect { get; init; }
    public required string IptvEmpty { get; init; }
    /// <summary>
    /// The four IptvFail members are whole sentences ending in a full stop, unlike the button and
    /// field labels. Each names a different cause: wrong credentials, an expired subscription, an
    /// empty list or an unreachable provider. IptvEmpty, by contrast, is a plain label with no full
    /// stop.
    /// </summary>
    public required string IptvFailAuth { get; init; }
    public required string IptvFailEmpty { get; init; }
    public required string IptvFailExpired { get; init; }
    public required string IptvFailNetwork { get; init; }
    public required string IptvFavorites { get; init; }
    /// <summary>
    /// Both rows keep "M3U" as written, just as "IPTV" stays untranslated in every NavStrings row.
    /// </summary>
    public required string IptvFieldM3u { get; init; }
    public required string IptvFieldPassword { get; init; }
    public required string IptvFieldServer { get; init; }
    public required string IptvFieldUsername { get; init; }
    public required string IptvFillEveryField { get; init; }
    public required string IptvLoading { get; init; }
    public required string IptvManualBody { get; init; }
    public required string IptvManualTitle { get; init; }
    public required string IptvTabLive { get; init; }
    public required string IptvTabMovies { get; init; }
    public required string IptvTabSeries { get; init; }
    public required string LabelAspect { get; init; }
    public required string LoadFailed { get; init; }
    public required string PinConfirm { get; init; }
    public required string PinEnter { get; init; }
    public required string PinEnterNew { get; init; }
    public required string PinMismatch { get; init; }
    public required string PinWrong { get; init; }
    public required string Play { get; init; }
    /// <summary>
    /// Named ResetMenu, but its English text is only "Reset" and its Turkish text "Sıfırla", with
    /// no mention of the menu.
    /// </summary>
    public required string ResetMenu { get; init; }
    public required string Retry { get; init; }
    public required string SectionContinue { get; init; }
    public required string SetPin { get; init; }
    public required string SettingsLibraryOrder { get; init; }
    public required string SettingsLibraryOrderHint { get; init; }
    public required string SettingsStartPage { get; init; }
    public required string StartPageAuto { get; init; }
    public required string StartPageAutoHint { get; init; }
    /// <summary>
    /// The Startup members pair a Title with a Body for two cases, no connection and the server not
    /// answering. The bodies are full sentences and the titles are not.
    /// </summary>
    public required string StartupOfflineBody { get; init; }
    public required string StartupOfflineTitle { get; init; }
    public required string StartupServerBody { get; init; }
    public required string StartupServerTitle { get; init; }
    public required string StartupTelegram { get; init; }
    public required string TryLater { get; init; }
    /// <summary>
    /// Every member is a required init-only string. Required makes each row in Localized's table
    /// assign it, but an empty string still compiles. Init means a row cannot change once built,
    /// though a with expression can copy it with changes.
    /// </summary>
    public required string Unlock { get; init; }
}
