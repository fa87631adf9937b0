/*
 * Holds the Arrange panel labels for ten locales in one static table keyed by locale code, and
 * hands out the set that matches the device locale. The lookup uses AppConfig.DeviceLocale as the
 * key. The match is exact and uses the dictionary's default ordinal, case-sensitive comparer. So a
 * key such as "pt-BR" or "TR" finds neither "pt" nor "tr", and that device gets the whole English
 * set. Each set is one immutable record instance, built once when the type is first used.
 */
using System.Collections.Generic;

namespace Renteno.Config;

/// <summary>
/// The labels of the Arrange panel, per locale.
/// </summary>
public sealed record ArrangeStrings
{
    /// <summary>
    /// Every label is required and init-only. A locale set that leaves out any of the fourteen will
    /// not compile, and no label can be changed after the table is built.
    /// </summary>
    public required string CategoriesAndChannels        { get; init; }
    public required string CategoriesHint                { get; init; }
    public required string LockedCategories              { get; init; }
    public required string ChannelsHint                  { get; init; }
    public required string MoveToTop                     { get; init; }
    /// <summary>
    /// This is a composite format string whose {0} takes the count, e.g. "{0} channels" with 12
    /// gives "12 channels". The placeholder's position differs by locale: the Russian set gives
    /// "Каналов: 12". So the number has to be substituted into the placeholder, not appended to the
    /// text.
    /// </summary>
    public required string ChannelCount                  { get; init; }
    /// <summary>
    /// Same placeholder rule as ChannelCount. The Turkish, Italian and Indonesian sets all read
    /// "{0} film", with no plural ending.
    /// </summary>
    public required string FilmCount                     { get; init; }
    public required string SeriesCount                   { get; init; }
    public required string BrowseRows                    { get; init; }
    /// <summary>
    /// Every set keeps the row name "Short" untranslated inside the sentence, while the other row
    /// names are translated.
    /// </summary>
    public required string BrowseRowsHint                { get; init; }
    /// <summary>
    /// The single-row pair HideRow and ShowRow is separate from HideAll and ShowAll, so each locale
    /// can phrase the per-row toggle and the bulk action differently.
    /// </summary>
    public required string HideRow                       { get; init; }
    public required string ShowRow                       { get; init; }
    public required string HideAll                       { get; init; }
    public required string ShowAll                       { get; init; }

    /// <summary>
    /// The labels of the Arrange panel, in the device locale.
    /// A locale without its own set falls back to English as a whole: a panel in two languages is worse than one in the wrong one.
    ///</summary>
    public static ArrangeStrings Ui => Table.TryGetValue(AppConfig.DeviceLocale, out var s) ? s : Table["en"];

    /// <summary>
    /// Keys are lowercase two-letter codes, and each value must set all fourteen labels. The "en"
    /// entry is load-bearing, because Ui indexes it directly as the fallback and would throw
    /// KeyNotFoundException if it were removed or renamed. The field is readonly, but the
    /// dictionary behind it is not, so this class's own code is the only thing keeping it
    /// unchanged.
    /// </summary>
    static readonly Dictionary<string, ArrangeStrings> Table = new()
    {
        ["en"] = new()
        {
            CategoriesAndChannels = "Categories and channels",
            CategoriesHint = "Reorder, hide or lock categories and channels",
            LockedCategories = "Locked categories",
            ChannelsHint = "Reorder the items, or move one to the top",
            MoveToTop = "Move to top",
            ChannelCount = "{0} channels",
            FilmCount = "{0} films",
            SeriesCount = "{0} series",
            BrowseRows = "Page rows",
            BrowseRowsHint = "Reorder or hide the rows of Movie, Series, Anime, Short and Music",
            HideRow = "Hide",
            ShowRow = "Show",
            HideAll = "Hide all",
            ShowAll = "Show all",
        },
        ["tr"] = new()
        {
            CategoriesAndChannels = "Kategoriler ve Kanallar",
            CategoriesHint = "Kategorileri ve kanalları sırala, gizle veya kilitle",
            LockedCategories = "Kilitli kategoriler",
            ChannelsHint = "Sırayı değiştir veya birini başa taşı",
            MoveToTop = "Başa taşı",
            ChannelCount = "{0} kanal",
            FilmCount = "{0} film",
            SeriesCount = "{0} dizi",
            BrowseRows = "Sayfa satırları",
            BrowseRowsHint = "Film, Dizi, Anime, Short ve Müzik satırlarını sırala veya gizle",
            HideRow = "Gizle",
            ShowRow = "Göster",
            HideAll = "Tümünü gizle",
            ShowAll = "Tümünü göster",
        },
        ["es"] = new()
        {
            CategoriesAndChannels = "Categorías y canales",
            CategoriesHint = "Ordena, oculta o bloquea categorías y canales",
            LockedCategories = "Categorías bloqueadas",
            ChannelsHint = "Cambia el orden o mueve uno al principio",
            MoveToTop = "Mover al principio",
            ChannelCount = "{0} canales",
            FilmCount = "{0} películas",
            SeriesCount = "{0} series",
            BrowseRows = "Filas de la página",
            BrowseRowsHint = "Ordena u oculta las filas de Película, Serie, Anime, Short y Música",
            HideRow = "Ocultar",
            ShowRow = "Mostrar",
            HideAll = "Ocultar todo",
            ShowAll = "Mostrar todo",
        },
        ["fr"] = new()
        {
            CategoriesAndChannels = "Catégories et chaînes",
            CategoriesHint = "Réordonner, masquer ou verrouiller les catégories et les chaînes",
            LockedCategories = "Catégories verrouillées",
            ChannelsHint = "Changez l'ordre ou placez-en un en tête",
            MoveToTop = "Placer en tête",
            ChannelCount = "{0} chaînes",
            FilmCount = "{0} films",
            SeriesCount = "{0} séries",
            BrowseRows = "Rangées de la page",
            BrowseRowsHint = "Réordonner ou masquer les rangées de Film, Série, Anime, Short et Musique",
            HideRow = "Masquer",
            ShowRow = "Afficher",
            HideAll = "Tout masquer",
            ShowAll = "Tout afficher",
        },
        ["de"] = new()
        {
            CategoriesAndChannels = "Kategorien und Sender",
            CategoriesHint = "Kategorien und Sender sortieren, ausblenden oder sperren",
            LockedCategories = "Gesperrte Kategorien",
            ChannelsHint = "Reihenfolge ändern oder einen nach oben setzen",
            MoveToTop = "Nach oben",
            ChannelCount = "{0} Sender",
            FilmCount = "{0} Filme",
            SeriesCount = "{0} Serien",
            BrowseRows = "Seitenzeilen",
            BrowseRowsHint = "Zeilen von Film, Serie, Anime, Short und Musik sortieren oder ausblenden",
            HideRow = "Ausblenden",
            ShowRow = "Einblenden",
            HideAll = "Alle ausblenden",
            ShowAll = "Alle einblenden",
        },
        ["it"] = new()
        {
            CategoriesAndChannels = "Categorie e canali",
            CategoriesHint = "Riordina, nascondi o blocca categorie e canali",
            LockedCategories = "Categorie bloccate",
            ChannelsHint = "Cambia l'ordine o porta un elemento in cima",
            MoveToTop = "Porta in cima",
            ChannelCount = "{0} canali",
            FilmCount = "{0} film",
            SeriesCount = "{0} serie",
            BrowseRows = "Righe della pagina",
            BrowseRowsHint = "Riordina o nascondi le righe di Film, Serie, Anime, Short e Musica",
            HideRow = "Nascondi",
            ShowRow = "Mostra",
            HideAll = "Nascondi tutto",
            ShowAll = "Mostra tutto",
        },
        ["pt"] = new()
        {
            CategoriesAndChannels = "Categorias e canais",
            CategoriesHint = "Reordene, oculte ou bloqueie categorias e canais",
            LockedCategories = "Categorias bloqueadas",
            ChannelsHint = "Mude a ordem ou leve um item para o topo",
            MoveToTop = "Levar ao topo",
            ChannelCount = "{0} canais",
            FilmCount = "{0} filmes",
            SeriesCount = "{0} séries",
            BrowseRows = "Linhas da página",
            BrowseRowsHint = "Reordene ou oculte as linhas de Filme, Série, Anime, Short e Música",
            HideRow = "Ocultar",
            ShowRow = "Mostrar",
            HideAll = "Ocultar tudo",
            ShowAll = "Mostrar tudo",
        },
        ["id"] = new()
        {
            CategoriesAndChannels = "Kategori dan saluran",
            CategoriesHint = "Urutkan, sembunyikan, atau kunci kategori dan saluran",
            LockedCategories = "Kategori terkunci",
            ChannelsHint = "Ubah urutan atau pindahkan satu ke atas",
            MoveToTop = "Pindahkan ke atas",
            ChannelCount = "{0} saluran",
            FilmCount = "{0} film",
            SeriesCount = "{0} serial",
            BrowseRows = "Baris halaman",
            BrowseRowsHint = "Urutkan atau sembunyikan baris Film, Serial, Anime, Short, dan Musik",
            HideRow = "Sembunyikan",
            ShowRow = "Tampilkan",
            HideAll = "Sembunyikan semua",
            ShowAll = "Tampilkan semua",
        },
        ["ar"] = new()
        {
            CategoriesAndChannels = "الفئات والقنوات",
            CategoriesHint = "رتّب الفئات والقنوات أو أخفها أو اقفلها",
            LockedCategories = "الفئات المقفلة",
            ChannelsHint = "غيّر الترتيب أو انقل عنصرًا إلى الأعلى",
            MoveToTop = "نقل إلى الأعلى",
            ChannelCount = "{0} قناة",
            FilmCount = "{0} فيلم",
            SeriesCount = "{0} مسلسل",
            BrowseRows = "صفوف الصفحة",
            BrowseRowsHint = "رتّب صفوف الأفلام والمسلسلات والأنمي وShort والموسيقى أو أخفها",
            HideRow = "إخفاء",
            ShowRow = "إظهار",
            HideAll = "إخفاء الكل",
            ShowAll = "إظهار الكل",
        },
        ["ru"] = new()
        {
            CategoriesAndChannels = "Категории и каналы",
            CategoriesHint = "Упорядочить, скрыть или заблокировать категории и каналы",
            LockedCategories = "Заблокированные категории",
            ChannelsHint = "Измените порядок или переместите элемент наверх",
            MoveToTop = "Наверх",
            ChannelCount = "Каналов: {0}",
            FilmCount = "Фильмов: {0}",
            SeriesCount = "Сериалов: {0}",
            BrowseRows = "Ряды страницы",
            BrowseRowsHint = "Упорядочить или скрыть ряды Фильмов, Сериалов, Аниме, Short и Музыки",
            HideRow = "Скрыть",
            ShowRow = "Показать",
            HideAll = "Скрыть все",
            ShowAll = "Показать все",
        },
    };
}
