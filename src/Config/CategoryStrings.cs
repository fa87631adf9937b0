/*
 * Supplies every caption of the sort menu and filter panel in the device's language. Each
 * supported language is one immutable instance in the private Table, and Ui picks the entry for
 * AppConfig.DeviceLocale, falling back to English. Captions that contain a count are dictionaries
 * keyed by plural category. Plural asks PluralCategory which key a number needs, falls back to
 * "other" and then to an empty string, and inserts the number as grouped by Count. The one locale
 * string serves three roles: Table key, language for the plural rules, and culture name for number
 * formatting.
 */
using System.Collections.Generic;

namespace Renteno.Config;

// Behind the Sort menu and the Filter panel: every caption that appears when the list is
// narrowed, in the device's language.
public sealed record CategoryStrings
{
    /// <summary>
    /// Every property is required and init-only. Each language entry in Table must set all of them
    /// or the initializer fails to compile, and a fetched instance cannot be changed afterwards.
    /// Sort is the plain caption of the sort control.
    /// </summary>
    public required string Sort { get; init; }

    /// <summary>
    /// Plain filter caption. FilterCount is the same wording with room for a number.
    /// </summary>
    public required string Filter { get; init; }

    /// <summary>
    /// Composite format string with one {0} slot, as in the English "Filter · {0}". It has a single
    /// form per language and never passes through Plural, so whatever fills it gets no plural
    /// ending.
    /// </summary>
    public required string FilterCount { get; init; }

    /// <summary>
    /// Name of the default ordering. The type holds no sorting logic; only the wording of
    /// SortDefaultHint says what that order is.
    /// </summary>
    public required string SortDefault { get; init; }

    /// <summary>
    /// Second line under the default option, spelling out newest year first and rating within a
    /// year in every language.
    /// </summary>
    public required string SortDefaultHint { get; init; }

    /// <summary>
    /// The four long captions pair rating or year with a direction. Desc means high to low or
    /// newest first, and Asc the reverse, as the English texts show.
    /// </summary>
    public required string SortRatingDesc { get; init; }

    public required string SortRatingAsc { get; init; }

    /// <summary>
    /// The year pair follows the same Desc/Asc split as the rating pair above it.
    /// </summary>
    public required string SortYearDesc { get; init; }

    public required string SortYearAsc { get; init; }

    /// <summary>
    /// Compact counterparts of the four long sort captions. Every language uses ↓ for the Desc
    /// variants and ↑ for the Asc ones, so arrow and field name must stay paired when entries are
    /// edited.
    /// </summary>
    public required string SortShortRatingDesc { get; init; }

    public required string SortShortRatingAsc { get; init; }

    public required string SortShortYearDesc { get; init; }

    public required string SortShortYearAsc { get; init; }

    /// <summary>
    /// The 1,000 threshold is literal text in every translation, with each language's own grouping
    /// (1,000, 1.000, 1 000 or 1000). It is not formatted through Count, so a different threshold
    /// means editing every entry.
    /// </summary>
    public required string MinVotes { get; init; }

    /// <summary>
    /// Companion line to MinVotes, saying that the threshold drops ratings backed by few votes.
    /// </summary>
    public required string MinVotesHint { get; init; }

    /// <summary>
    /// Short form of MinVotes with a ≥ sign. It carries the same literal number and needs the same
    /// manual upkeep.
    /// </summary>
    public required string VotesChip { get; init; }

    /// <summary>
    /// Clear, ClearAll and ClearFilters are three separate reset captions. This type ties none of
    /// them to an action.
    /// </summary>
    public required string Clear { get; init; }

    public required string ClearAll { get; init; }

    // The caption beside "Clear all" when nothing is chosen.
    public required string ClearNone { get; init; }

    /// <summary>
    /// Written in lower case except where the language capitalises nouns, as German does.
    /// </summary>
    public required string VotesThreshold { get; init; }

    /// <summary>
    /// Headings of the two filter sections, votes and genres. The no-match hint below names the
    /// same two filters.
    /// </summary>
    public required string SectionVotes { get; init; }

    public required string SectionGenres { get; init; }

    // Shown when the chosen filters leave no title.
    public required string NoMatchTitle { get; init; }

    /// <summary>
    /// Follows NoMatchTitle and names both ways out: removing a genre or turning off the vote
    /// threshold.
    /// </summary>
    public required string NoMatchHint { get; init; }

    /// <summary>
    /// Overlaps in meaning with ClearAll but is a separate field, so each language keeps both
    /// wordings.
    /// </summary>
    public required string ClearFilters { get; init; }

    /// <summary>
    /// A fragment rather than a sentence. It starts in lower case in every entry whose script has
    /// letter case and holds no {0} slot.
    /// </summary>
    public required string MatchAll { get; init; }

    /// <summary>
    /// Plural forms keyed by the category names PluralCategory returns: zero, one, two, few, many
    /// or other. Each value is a format string whose {0} receives Count(n). A language needs only
    /// the keys its rules produce, so Indonesian has just "other", but every entry in Table
    /// supplies "other", which Plural uses when the exact key is absent.
    /// </summary>
    public required IReadOnlyDictionary<string, string> GenresCount { get; init; }

    /// <summary>
    /// Same keying as GenresCount. The Arabic one and two forms contain no {0}, so for 1 and 2 the
    /// numeral is dropped and the word alone carries the count. Turkish and German give one and
    /// other identical text.
    /// </summary>
    public required IReadOnlyDictionary<string, string> TitlesCount { get; init; }

    /// <summary>
    /// Same scheme again, for a caption that puts the count inside an action. The Arabic one and
    /// two entries again omit the number.
    /// </summary>
    public required IReadOnlyDictionary<string, string> ShowTitles { get; init; }

    /// <summary>
    /// Resolved on every read: AppConfig.DeviceLocale is looked up in Table each time and nothing
    /// is cached here. The instance returned therefore follows whatever that setting holds at the
    /// moment of the call.
    /// </summary>
    public static CategoryStrings Ui
    {
        get
        {
            // Keys match exactly with the dictionary's default ordinal comparer. A value such as
            // "en-US", "pt-BR" or "EN" finds no entry and gets English. The fallback index
            // succeeds because Table is built with an "en" entry.
            return Table.TryGetValue(AppConfig.DeviceLocale, out var t) ? t : Table["en"];
        }
    }

    // The CLDR plural category of a count in the given language.
    public static string PluralCategory(int n, string language) => language switch
    {
        // Indonesian has no plural ending: every number takes "other".
        "id" => "other",

        // Russian: every number lands in one/few/many on its final digit, and for teens on the
        // tens, where 11–14 take "many".
        "ru" when new[] { n % 10, n % 100 } is { } m
            && m[0] == 1 && m[1] != 11 => "one",
        "ru" when
            new[] { n % 10, n % 100 } is { } m
            && m[0] is >= 2 and <= 4
            && m[1] is < 12 or > 14 => "few",
        "ru" => "many",

        // Arabic: 0, 1 and 2 each have their own form; few and many follow the last two digits,
        // everything else is "other".
        "ar" => n switch
        {
            0 => "zero",
            1 => "one",
            2 => "two",
            _ when n % 100 is >= 3 and <= 10 => "few",
            _ when n % 100 is >= 11 and <= 99 => "many",
            _ => "other",
        },

        // 1 means one; everything else, including 0, means other.
        _ when n == 1 => "one",
        _ => "other",
    };

    /// <summary>
    /// Picks one form from a count dictionary and fills it with the number. The category comes from
    /// AppConfig.DeviceLocale even when Ui fell back to English. For a locale outside Table,
    /// PluralCategory takes its default branch: "one" for 1 and "other" otherwise, which the
    /// English dictionaries cover.
    /// </summary>
    public static string Plural(IReadOnlyDictionary<string, string> forms, int n)
    {
        // Falls back in two steps: exact category, then "other", then an empty string. Russian n =
        // 22: 22 % 10 = 2 and 22 % 100 = 22, outside 12–14, so the key is "few" and the form is
        // "{0} тайтла". Russian n = 112: the last digit is 2 but 112 % 100 = 12, so the key is
        // "many". Arabic n = 105: 105 % 100 = 5 gives "few". Arabic n = 100: the remainder 0 fits
        // neither range, so the key is "other".
        var form = forms.TryGetValue(PluralCategory(n, AppConfig.DeviceLocale), out var t)
            ? t
            : forms.TryGetValue("other", out var f) ? f : "";
        // Count(n) has already grouped the digits for the device locale and returns a string, so
        // the invariant culture only governs filling {0}. A form without {0}, like the Arabic one
        // and two texts, makes Format ignore the argument, and the empty fallback yields an empty
        // result. English, n = 1234: category "other", form "{0} titles", result "1,234 titles".
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, form, Count(n));
    }

    // Groups thousands the way the device's locale does.
    public static string Count(int n) =>
        n.ToString("N0", System.Globalization.CultureInfo.GetCultureInfo(AppConfig.DeviceLocale));

    /// <summary>
    /// Shortcut for the title count, reading TitlesCount through Ui so the device language applies.
    /// English puts 0 in the plural ("0 titles"), while Arabic gives 0 its own zero key and 1 the
    /// one form "عنوان واحد" with no digit. GenresCount and ShowTitles have no such wrapper and go
    /// to Plural directly.
    /// </summary>
    public static string Titles(int n) => Plural(Ui.TitlesCount, n);

    // Captions per language; English is the fallback.
    private static readonly Dictionary<string, CategoryStrings> Table = new()
    {
        ["en"] = new CategoryStrings
        {
            Sort = "Sort",
            Filter = "Filter",
            FilterCount = "Filter · {0}",
            SortDefault = "Default",
            SortDefaultHint = "Newest first, by rating within a year",
            SortRatingDesc = "IMDb rating: high to low",
            SortRatingAsc = "IMDb rating: low to high",
            SortYearDesc = "Year: newest first",
            SortYearAsc = "Year: oldest first",
            SortShortRatingDesc = "Rating ↓",
            SortShortRatingAsc = "Rating ↑",
            SortShortYearDesc = "Year ↓",
            SortShortYearAsc = "Year ↑",
            MinVotes = "At least 1,000 votes",
            MinVotesHint = "Drops scores that look high on few votes",
            VotesChip = "≥ 1,000 votes",
            Clear = "Clear",
            ClearAll = "Clear all",
            ClearNone = "No filter chosen",
            VotesThreshold = "vote threshold",
            SectionVotes = "Votes",
            SectionGenres = "Genres",
            NoMatchTitle = "No titles with this selection",
            NoMatchHint = "Remove a genre or turn off the vote threshold.",
            ClearFilters = "Clear filters",
            MatchAll = "titles with all",
            GenresCount = new Dictionary<string, string>
            {
                ["one"] = "{0} genre",
                ["other"] = "{0} genres",
            },
            TitlesCount = new Dictionary<string, string>
            {
                ["one"] = "{0} title",
                ["other"] = "{0} titles",
            },
            ShowTitles = new Dictionary<string, string>
            {
                ["one"] = "Show {0} title",
                ["other"] = "Show {0} titles",
            },
        },
        ["tr"] = new CategoryStrings
        {
            Sort = "Sırala",
            Filter = "Filtrele",
            FilterCount = "Filtre · {0}",
            SortDefault = "Varsayılan",
            SortDefaultHint = "Yeniden eskiye, aynı yılda puana göre",
            SortRatingDesc = "IMDb puanı: yüksekten düşüğe",
            SortRatingAsc = "IMDb puanı: düşükten yükseğe",
            SortYearDesc = "Yıl: yeniden eskiye",
            SortYearAsc = "Yıl: eskiden yeniye",
            SortShortRatingDesc = "Puan ↓",
            SortShortRatingAsc = "Puan ↑",
            SortShortYearDesc = "Yıl ↓",
            SortShortYearAsc = "Yıl ↑",
            MinVotes = "En az 1.000 oy",
            MinVotesHint = "Az oyla yüksek görünen puanları eler",
            VotesChip = "≥ 1.000 oy",
            Clear = "Temizle",
            ClearAll = "Tümünü temizle",
            ClearNone = "Seçili filtre yok",
            VotesThreshold = "oy eşiği",
            SectionVotes = "Oy",
            SectionGenres = "Türler",
            NoMatchTitle = "Bu seçimle başlık yok",
            NoMatchHint = "Bir türü kaldır ya da oy eşiğini kapat.",
            ClearFilters = "Filtreleri temizle",
            MatchAll = "hepsini taşıyanlar",
            GenresCount = new Dictionary<string, string>
            {
                ["one"] = "{0} tür",
                ["other"] = "{0} tür",
            },
            TitlesCount = new Dictionary<string, string>
            {
                ["one"] = "{0} başlık",
                ["other"] = "{0} başlık",
            },
            ShowTitles = new Dictionary<string, string>
            {
                ["one"] = "{0} başlığı göster",
                ["other"] = "{0} başlığı göster",
            },
        },
        ["es"] = new CategoryStrings
        {
            Sort = "Ordenar",
            Filter = "Filtrar",
            FilterCount = "Filtros · {0}",
            SortDefault = "Predeterminado",
            SortDefaultHint = "Más recientes primero; por puntuación dentro del mismo año",
            SortRatingDesc = "Puntuación IMDb: de mayor a menor",
            SortRatingAsc = "Puntuación IMDb: de menor a mayor",
            SortYearDesc = "Año: más recientes primero",
            SortYearAsc = "Año: más antiguos primero",
            SortShortRatingDesc = "Puntuación ↓",
            SortShortRatingAsc = "Puntuación ↑",
            SortShortYearDesc = "Año ↓",
            SortShortYearAsc = "Año ↑",
            MinVotes = "Al menos 1.000 votos",
            MinVotesHint = "Descarta puntuaciones altas con pocos votos",
            VotesChip = "≥ 1.000 votos",
            Clear = "Borrar",
            ClearAll = "Borrar todo",
            ClearNone = "Ningún filtro elegido",
            VotesThreshold = "umbral de votos",
            SectionVotes = "Votos",
            SectionGenres = "Géneros",
            NoMatchTitle = "No hay títulos con esta selección",
            NoMatchHint = "Quita un género o desactiva el umbral de votos.",
            ClearFilters = "Borrar filtros",
            MatchAll = "con todos",
            GenresCount = new Dictionary<string, string>
            {
                ["one"] = "{0} género",
                ["other"] = "{0} géneros",
            },
            TitlesCount = new Dictionary<string, string>
            {
                ["one"] = "{0} título",
                ["other"] = "{0} títulos",
            },
            ShowTitles = new Dictionary<string, string>
            {
                ["one"] = "Mostrar {0} título",
                ["other"] = "Mostrar {0} títulos",
            },
        },
        ["fr"] = new CategoryStrings
        {
            Sort = "Trier",
            Filter = "Filtrer",
            FilterCount = "Filtres · {0}",
            SortDefault = "Par défaut",
            SortDefaultHint = "Plus récents d’abord, puis par note dans la même année",
            SortRatingDesc = "Note IMDb : de la plus haute à la plus basse",
            SortRatingAsc = "Note IMDb : de la plus basse à la plus haute",
            SortYearDesc = "Année : plus récentes d’abord",
            SortYearAsc = "Année : plus anciennes d’abord",
            SortShortRatingDesc = "Note ↓",
            SortShortRatingAsc = "Note ↑",
            SortShortYearDesc = "Année ↓",
            SortShortYearAsc = "Année ↑",
            MinVotes = "Au moins 1 000 votes",
            MinVotesHint = "Écarte les notes élevées obtenues avec peu de votes",
            VotesChip = "≥ 1 000 votes",
            Clear = "Effacer",
            ClearAll = "Tout effacer",
            ClearNone = "Aucun filtre choisi",
            VotesThreshold = "seuil de votes",
            SectionVotes = "Votes",
            SectionGenres = "Genres",
            NoMatchTitle = "Aucun titre pour cette sélection",
            NoMatchHint = "Retire un genre ou désactive le seuil de votes.",
            ClearFilters = "Effacer les filtres",
            MatchAll = "avec tous",
            GenresCount = new Dictionary<string, string>
            {
                ["one"] = "{0} genre",
                ["other"] = "{0} genres",
            },
            TitlesCount = new Dictionary<string, string>
            {
                ["one"] = "{0} titre",
                ["other"] = "{0} titres",
            },
            ShowTitles = new Dictionary<string, string>
            {
                ["one"] = "Afficher {0} titre",
                ["other"] = "Afficher {0} titres",
            },
        },
        ["de"] = new CategoryStrings
        {
            Sort = "Sortieren",
            Filter = "Filtern",
            FilterCount = "Filter · {0}",
            SortDefault = "Standard",
            SortDefaultHint = "Neueste zuerst, innerhalb eines Jahres nach Bewertung",
            SortRatingDesc = "IMDb-Bewertung: absteigend",
            SortRatingAsc = "IMDb-Bewertung: aufsteigend",
            SortYearDesc = "Jahr: neueste zuerst",
            SortYearAsc = "Jahr: älteste zuerst",
            SortShortRatingDesc = "Bewertung ↓",
            SortShortRatingAsc = "Bewertung ↑",
            SortShortYearDesc = "Jahr ↓",
            SortShortYearAsc = "Jahr ↑",
            MinVotes = "Mindestens 1.000 Stimmen",
            MinVotesHint = "Blendet hohe Bewertungen mit wenigen Stimmen aus",
            VotesChip = "≥ 1.000 Stimmen",
            Clear = "Zurücksetzen",
            ClearAll = "Alle zurücksetzen",
            ClearNone = "Kein Filter gewählt",
            VotesThreshold = "Stimmen-Schwelle",
            SectionVotes = "Stimmen",
            SectionGenres = "Genres",
            NoMatchTitle = "Keine Titel mit dieser Auswahl",
            NoMatchHint = "Entferne ein Genre oder schalte die Stimmen-Schwelle aus.",
            ClearFilters = "Filter zurücksetzen",
            MatchAll = "mit allen",
            GenresCount = new Dictionary<string, string>
            {
                ["one"] = "{0} Genre",
                ["other"] = "{0} Genres",
            },
            TitlesCount = new Dictionary<string, string>
            {
                ["one"] = "{0} Titel",
                ["other"] = "{0} Titel",
            },
            ShowTitles = new Dictionary<string, string>
            {
                ["one"] = "{0} Titel anzeigen",
                ["other"] = "{0} Titel anzeigen",
            },
        },
        ["it"] = new CategoryStrings
        {
            Sort = "Ordina",
            Filter = "Filtra",
            FilterCount = "Filtri · {0}",
            SortDefault = "Predefinito",
            SortDefaultHint = "Più recenti prima, poi per voto nello stesso anno",
            SortRatingDesc = "Voto IMDb: dal più alto al più basso",
            SortRatingAsc = "Voto IMDb: dal più basso al più alto",
            SortYearDesc = "Anno: dal più recente",
            SortYearAsc = "Anno: dal più vecchio",
            SortShortRatingDesc = "Voto ↓",
            SortShortRatingAsc = "Voto ↑",
            SortShortYearDesc = "Anno ↓",
            SortShortYearAsc = "Anno ↑",
            MinVotes = "Almeno 1.000 voti",
            MinVotesHint = "Esclude i voti alti ottenuti con pochi voti",
            VotesChip = "≥ 1.000 voti",
            Clear = "Cancella",
            ClearAll = "Cancella tutto",
            ClearNone = "Nessun filtro scelto",
            VotesThreshold = "soglia di voti",
            SectionVotes = "Voti",
            SectionGenres = "Generi",
            NoMatchTitle = "Nessun titolo con questa selezione",
            NoMatchHint = "Rimuovi un genere o disattiva la soglia di voti.",
            ClearFilters = "Cancella filtri",
            MatchAll = "con tutti",
            GenresCount = new Dictionary<string, string>
            {
                ["one"] = "{0} genere",
                ["other"] = "{0} generi",
            },
            TitlesCount = new Dictionary<string, string>
            {
                ["one"] = "{0} titolo",
                ["other"] = "{0} titoli",
            },
            ShowTitles = new Dictionary<string, string>
            {
                ["one"] = "Mostra {0} titolo",
                ["other"] = "Mostra {0} titoli",
            },
        },
        ["pt"] = new CategoryStrings
        {
            Sort = "Ordenar",
            Filter = "Filtrar",
            FilterCount = "Filtros · {0}",
            SortDefault = "Padrão",
            SortDefaultHint = "Mais recentes primeiro; por nota dentro do mesmo ano",
            SortRatingDesc = "Nota IMDb: da maior para a menor",
            SortRatingAsc = "Nota IMDb: da menor para a maior",
            SortYearDesc = "Ano: mais recentes primeiro",
            SortYearAsc = "Ano: mais antigos primeiro",
            SortShortRatingDesc = "Nota ↓",
            SortShortRatingAsc = "Nota ↑",
            SortShortYearDesc = "Ano ↓",
            SortShortYearAsc = "Ano ↑",
            MinVotes = "Pelo menos 1.000 votos",
            MinVotesHint = "Descarta notas altas com poucos votos",
            VotesChip = "≥ 1.000 votos",
            Clear = "Limpar",
            ClearAll = "Limpar tudo",
            ClearNone = "Nenhum filtro escolhido",
            VotesThreshold = "limite de votos",
            SectionVotes = "Votos",
            SectionGenres = "Gêneros",
            NoMatchTitle = "Nenhum título com esta seleção",
            NoMatchHint = "Remova um gênero ou desative o limite de votos.",
            ClearFilters = "Limpar filtros",
            MatchAll = "com todos",
            GenresCount = new Dictionary<string, string>
            {
                ["one"] = "{0} gênero",
                ["other"] = "{0} gêneros",
            },
            TitlesCount = new Dictionary<string, string>
            {
                ["one"] = "{0} título",
                ["other"] = "{0} títulos",
            },
            ShowTitles = new Dictionary<string, string>
            {
                ["one"] = "Mostrar {0} título",
                ["other"] = "Mostrar {0} títulos",
            },
        },
        ["id"] = new CategoryStrings
        {
            Sort = "Urutkan",
            Filter = "Filter",
            FilterCount = "Filter · {0}",
            SortDefault = "Bawaan",
            SortDefaultHint = "Terbaru dulu, lalu menurut rating dalam tahun yang sama",
            SortRatingDesc = "Rating IMDb: tertinggi ke terendah",
            SortRatingAsc = "Rating IMDb: terendah ke tertinggi",
            SortYearDesc = "Tahun: terbaru dulu",
            SortYearAsc = "Tahun: terlama dulu",
            SortShortRatingDesc = "Rating ↓",
            SortShortRatingAsc = "Rating ↑",
            SortShortYearDesc = "Tahun ↓",
            SortShortYearAsc = "Tahun ↑",
            MinVotes = "Minimal 1.000 suara",
            MinVotesHint = "Menyaring rating tinggi dengan sedikit suara",
            VotesChip = "≥ 1.000 suara",
            Clear = "Hapus",
            ClearAll = "Hapus semua",
            ClearNone = "Tidak ada filter",
            VotesThreshold = "ambang suara",
            SectionVotes = "Suara",
            SectionGenres = "Genre",
            NoMatchTitle = "Tidak ada judul dengan pilihan ini",
            NoMatchHint = "Hapus satu genre atau matikan ambang suara.",
            ClearFilters = "Hapus filter",
            MatchAll = "memuat semua",
            GenresCount = new Dictionary<string, string>
            {
                ["other"] = "{0} genre",
            },
            TitlesCount = new Dictionary<string, string>
            {
                ["other"] = "{0} judul",
            },
            ShowTitles = new Dictionary<string, string>
            {
                ["other"] = "Tampilkan {0} judul",
            },
        },
        // Arabic and Russian carry more plural forms than one/other.
        ["ar"] = new CategoryStrings
        {
            Sort = "ترتيب",
            Filter = "تصفية",
            FilterCount = "تصفية · {0}",
            SortDefault = "الافتراضي",
            SortDefaultHint = "الأحدث أولاً، ثم حسب التقييم ضمن السنة نفسها",
            SortRatingDesc = "تقييم IMDb: من الأعلى إلى الأدنى",
            SortRatingAsc = "تقييم IMDb: من الأدنى إلى الأعلى",
            SortYearDesc = "السنة: الأحدث أولاً",
            SortYearAsc = "السنة: الأقدم أولاً",
            SortShortRatingDesc = "التقييم ↓",
            SortShortRatingAsc = "التقييم ↑",
            SortShortYearDesc = "السنة ↓",
            SortShortYearAsc = "السنة ↑",
            MinVotes = "1000 صوت على الأقل",
            MinVotesHint = "يستبعد التقييمات المرتفعة ذات الأصوات القليلة",
            VotesChip = "≥ 1000 صوت",
            Clear = "مسح",
            ClearAll = "مسح الكل",
            ClearNone = "لا يوجد عامل تصفية",
            VotesThreshold = "حد الأصوات",
            SectionVotes = "الأصوات",
            SectionGenres = "الأنواع",
            NoMatchTitle = "لا توجد عناوين بهذا الاختيار",
            NoMatchHint = "أزل نوعًا أو أوقف حد الأصوات.",
            ClearFilters = "مسح عوامل التصفية",
            MatchAll = "التي تحملها كلها",
            GenresCount = new Dictionary<string, string>
            {
                ["zero"] = "{0} نوع",
                ["one"] = "نوع واحد",
                ["two"] = "نوعان",
                ["few"] = "{0} أنواع",
                ["many"] = "{0} نوعًا",
                ["other"] = "{0} نوع",
            },
            TitlesCount = new Dictionary<string, string>
            {
                ["zero"] = "{0} عنوان",
                ["one"] = "عنوان واحد",
                ["two"] = "عنوانان",
                ["few"] = "{0} عناوين",
                ["many"] = "{0} عنوانًا",
                ["other"] = "{0} عنوان",
            },
            ShowTitles = new Dictionary<string, string>
            {
                ["zero"] = "عرض {0} عنوان",
                ["one"] = "عرض عنوان واحد",
                ["two"] = "عرض عنوانين",
                ["few"] = "عرض {0} عناوين",
                ["many"] = "عرض {0} عنوانًا",
                ["other"] = "عرض {0} عنوان",
            },
        },
        ["ru"] = new CategoryStrings
        {
            Sort = "Сортировка",
            Filter = "Фильтр",
            FilterCount = "Фильтры · {0}",
            SortDefault = "По умолчанию",
            SortDefaultHint = "Сначала новые, внутри года — по рейтингу",
            SortRatingDesc = "Рейтинг IMDb: по убыванию",
            SortRatingAsc = "Рейтинг IMDb: по возрастанию",
            SortYearDesc = "Год: сначала новые",
            SortYearAsc = "Год: сначала старые",
            SortShortRatingDesc = "Рейтинг ↓",
            SortShortRatingAsc = "Рейтинг ↑",
            SortShortYearDesc = "Год ↓",
            SortShortYearAsc = "Год ↑",
            MinVotes = "Не менее 1000 голосов",
            MinVotesHint = "Убирает высокие оценки с малым числом голосов",
            VotesChip = "≥ 1000 голосов",
            Clear = "Сбросить",
            ClearAll = "Сбросить всё",
            ClearNone = "Фильтры не выбраны",
            VotesThreshold = "порог голосов",
            SectionVotes = "Голоса",
            SectionGenres = "Жанры",
            NoMatchTitle = "Нет тайтлов с такими фильтрами",
            NoMatchHint = "Уберите жанр или отключите порог голосов.",
            ClearFilters = "Сбросить фильтры",
            MatchAll = "со всеми",
            GenresCount = new Dictionary<string, string>
            {
                ["one"] = "{0} жанр",
                ["few"] = "{0} жанра",
                ["many"] = "{0} жанров",
                ["other"] = "{0} жанра",
            },
            TitlesCount = new Dictionary<string, string>
            {
                ["one"] = "{0} тайтл",
                ["few"] = "{0} тайтла",
                ["many"] = "{0} тайтлов",
                ["other"] = "{0} тайтла",
            },
            ShowTitles = new Dictionary<string, string>
            {
                ["one"] = "Показать {0} тайтл",
                ["few"] = "Показать {0} тайтла",
                ["many"] = "Показать {0} тайтлов",
                ["other"] = "Показать {0} тайтла",
            },
        },
    };
}
