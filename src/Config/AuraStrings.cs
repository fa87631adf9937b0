/*
 * Holds one immutable set of interface strings per supported language and hands out the set that
 * matches the device language. A private static table, built once when the type is first used,
 * maps ten two-letter keys (en, tr, es, fr, de, it, pt, id, ar, ru) to fully filled records. The
 * Ui property reads AppConfig.DeviceLocale on every access, looks it up in that table, and returns
 * the English record when the key is absent. Some values are composite format strings with {0} and
 * {1} placeholders rather than finished text.
 */
using System.Collections.Generic;
using System.Linq;
using static Renteno.Config.AppConfig;


namespace Renteno.Config;

// UI text in the app's language, chosen from the device language.
public sealed record AuraStrings
{
    /// <summary>
    /// Every property is required and init-only. Each table entry below must therefore set all of
    /// them or the file does not compile, so adding a string means adding a property and a value in
    /// all ten entries.
    /// </summary>
    public required string Back { get; init; }

    /// <summary>
    /// Like the rest of the record, this can only be set in an object initializer. A record taken
    /// from the table never changes after it is built, so one instance can be shared by every
    /// caller of Ui.
    /// </summary>
    public required string Appearance { get; init; }
    /// <summary>
    /// The theme labels are plain text with no placeholders, so they can be shown as they are
    /// without formatting.
    /// </summary>
    public required string ThemeSystem { get; init; }
    public required string ThemeDark { get; init; }
    public required string ThemeLight { get; init; }
    /// <summary>
    /// In every language this is a different word from ThemeDark (English "Pure Black" against
    /// "Dark"), so the two options never show the same label.
    /// </summary>
    public required string ThemeOled { get; init; }

    // poster title position, and the start page
    public required string LabelHidden { get; init; }
    /// <summary>
    /// Label lengths vary a lot between languages for the same option: English "On Poster" becomes
    /// German "Auf dem Poster" and Russian "На постере". Layout built around the English width can
    /// overflow in other languages.
    /// </summary>
    public required string LabelOver { get; init; }
    /// <summary>
    /// In most languages this is a single word, but Indonesian "Di bawah" and Russian "Под
    /// постером" are two words.
    /// </summary>
    public required string LabelBelow { get; init; }
    /// <summary>
    /// Plain sample text, not a format string, so it needs no arguments.
    /// </summary>
    public required string PreviewTitle { get; init; }
    /// <summary>
    /// A full sentence rather than a short label in every language, so it is much longer than the
    /// option labels around it.
    /// </summary>
    public required string StartPageHint { get; init; }

    // which menu entries are pinned
    public required string MenuFixedFirst { get; init; }
    /// <summary>
    /// Each language words this as a pair with MenuFixedFirst that differs in about one word, for
    /// example English "Always first" and "Always last".
    /// </summary>
    public required string MenuFixedLast { get; init; }

    // search
    public required string RecentSearches { get; init; }
    /// <summary>
    /// German keeps the ampersand ("Filme &amp; Serien") while most other languages spell out the
    /// conjunction. The characters in a value can't be inferred from the English text.
    /// </summary>
    public required string SearchTitles { get; init; }

    // detail page
    public required string Similar { get; init; }

    // connection indicators
    public required string IptvConnected { get; init; }

    // card & player marks
    public required string LiveBadge { get; init; }

    // settings left panel
    public required string PanelPlayback { get; init; }

    /// <summary>
    /// Plain text; German and English both use "Details".
    /// </summary>
    public required string Details { get; init; }
    /// <summary>
    /// The length differs widely by language: German and Russian use one short word ("Alle",
    /// "Все"), while Portuguese and Indonesian use two or three words.
    /// </summary>
    public required string SeeAll { get; init; }

    // title detail
    public required string Source { get; init; }
    /// <summary>
    /// A composite format string with one placeholder. Formatting it with 3 gives "Episode 3" in
    /// English but "3. Bölüm" in Turkish, so the number's position comes from the string, and
    /// callers that concatenate text instead of formatting would break Turkish.
    /// </summary>
    public required string EpisodeNumber { get; init; }
    /// <summary>
    /// Same shape as EpisodeNumber. Formatting it with 2 gives "Season 2", "Staffel 2" in German
    /// and "2. Sezon" in Turkish.
    /// </summary>
    public required string SeasonNumber { get; init; }
    /// <summary>
    /// One placeholder for a count of minutes. Formatting it with 42 gives "42 min" in English, "42
    /// Min." in German and "42 dk" in Turkish.
    /// </summary>
    public required string RuntimeMinutes { get; init; }
    public required string Favorite { get; init; }
    /// <summary>
    /// The number goes into the single {0} slot. Formatting it with 8 gives "8 episodes" in English
    /// and "8 серий" in Russian, and the plural word is fixed text, not chosen from the count.
    /// </summary>
    public required string EpisodeCount { get; init; }
    /// <summary>
    /// Two placeholders. Every entry places {0} before {1} in the text, so the argument order is
    /// the same in all languages. Formatting with 1 and 45 gives "1h 45m" in English, "1 Std. 45
    /// Min." in German and "1s 45dk" in Turkish.
    /// </summary>
    public required string RuntimeHoursMinutes { get; init; }
    /// <summary>
    /// A title-style phrase; plain text with no placeholder.
    /// </summary>
    public required string UpdateRequiredTitle { get; init; }
    /// <summary>
    /// Forms a pair with Unmute. The two are separate strings because several languages use
    /// different verbs rather than a negation, for example German "Ton aus" and "Ton an".
    /// </summary>
    public required string Mute { get; init; }
    /// <summary>
    /// The counterpart of Mute. The two texts can differ widely in length, for example Arabic "كتم
    /// الصوت" and "إلغاء كتم الصوت".
    /// </summary>
    public required string Unmute { get; init; }
    /// <summary>
    /// Forms a pair with ExitFullscreen. The exit text is much longer in some languages (Russian
    /// "Выйти из полноэкранного режима"), so the two states can need different widths.
    /// </summary>
    public required string EnterFullscreen { get; init; }
    /// <summary>
    /// The counterpart of EnterFullscreen; plain text with no placeholder.
    /// </summary>
    public required string ExitFullscreen { get; init; }

    // settings
    public required string LiveFormat { get; init; }
    /// <summary>
    /// One of three format labels that follow LiveFormat. English and French share the word
    /// "Portrait", while the other languages use their own word for vertical.
    /// </summary>
    public required string FormatPortrait { get; init; }
    /// <summary>
    /// Shares its wording with PreviousEpisode's neighbours in no way. Spanish and Portuguese both
    /// use "Horizontal", the same spelling as the English adjective.
    /// </summary>
    public required string FormatLandscape { get; init; }
    /// <summary>
    /// The third format label; plain text in every language.
    /// </summary>
    public required string FormatSquare { get; init; }
    /// <summary>
    /// English and German keep an ampersand, and the other languages spell out the conjunction.
    /// </summary>
    public required string MenuAndLibrary { get; init; }

    // player
    public required string Pause { get; init; }
    /// <summary>
    /// The number 10 is written into every translation rather than passed in through a placeholder.
    /// A different step would mean editing this text in all ten entries.
    /// </summary>
    public required string SkipBack10 { get; init; }
    /// <summary>
    /// The counterpart of SkipBack10, with the same fixed 10 in each language and no {0} slot.
    /// </summary>
    public required string SkipForward10 { get; init; }
    /// <summary>
    /// Plain text; in German it uses "Folge" rather than the word "Episode", matching EpisodeNumber
    /// in the same entry.
    /// </summary>
    public required string PreviousEpisode { get; init; }
    /// <summary>
    /// The counterpart of PreviousEpisode; plain text with no placeholder.
    /// </summary>
    public required string NextEpisode { get; init; }

    // episode picker
    public required string PickerSeasons { get; init; }
    /// <summary>
    /// English gives the same text as SeasonNumber, but Turkish differs: "Sezon {0}" here against
    /// "{0}. Sezon" there. The two properties are not interchangeable even where their English
    /// values match.
    /// </summary>
    public required string PickerSeason { get; init; }
    /// <summary>
    /// Like PickerSeason, this differs from EpisodeNumber only in Turkish ("Bölüm {0}" against
    /// "{0}. Bölüm"). Formatting both with 5 gives "Bölüm 5" and "5. Bölüm".
    /// </summary>
    public required string PickerEpisode { get; init; }
    /// <summary>
    /// The placeholder moves by language. Formatting with 12 gives "12 min left" in English,
    /// "quedan 12 min" in Spanish, "noch 12 Min." in German and "осталось 12 мин" in Russian, so
    /// the text must be formatted and never built by concatenation.
    /// </summary>
    public required string PickerMinutesLeft { get; init; }
    /// <summary>
    /// Plain text; the wording differs by language between resume and continue, for example French
    /// "Reprendre" and German "Weiterschauen".
    /// </summary>
    public required string PickerContinue { get; init; }
    /// <summary>
    /// Several languages use a feminine form here (Spanish and Portuguese "Nueva" and "Nova",
    /// French "Nouvelle"), so this text is not the same word as other uses of new.
    /// </summary>
    public required string PickerNew { get; init; }
    /// <summary>
    /// Plain text that can be much longer than PickerNew, for example Indonesian "Sedang tayang"
    /// against "Baru".
    /// </summary>
    public required string PickerOngoing { get; init; }
    /// <summary>
    /// The key hint strings are lowercase in every language that has letter case, unlike most other
    /// labels in the table.
    /// </summary>
    public required string PickerKeyMove { get; init; }
    /// <summary>
    /// A lowercase verb, like the other key hints.
    /// </summary>
    public required string PickerKeySelect { get; init; }
    /// <summary>
    /// A lowercase verb, like the other key hints.
    /// </summary>
    public required string PickerKeyClose { get; init; }
    /// <summary>
    /// The longest key hint in most languages, for example "jump to number" and German "zu Nummer
    /// springen".
    /// </summary>
    public required string PickerKeyJump { get; init; }

    // player hints
    public required string PlayerEpisodes { get; init; }

    /// <summary>
    /// The static initializer builds the table once. It uses the default case-sensitive ordinal
    /// string comparer, so only these exact lowercase keys match: a locale value of "EN" or "en-US"
    /// misses and Ui returns the English record. Because the entries use index initializers, a key
    /// written twice does not throw; the later entry silently replaces the earlier one. Ui also
    /// reads Table["en"] directly, so the English entry must stay in the table.
    /// </summary>
    private static readonly Dictionary<string, AuraStrings> Table = new()
    {
        ["en"] = new() { Back = "Back", Appearance = "Appearance", ThemeSystem = "System", ThemeDark = "Dark", ThemeLight = "Light", ThemeOled = "Pure Black", LabelHidden = "Hidden", LabelOver = "On Poster", LabelBelow = "Below", PreviewTitle = "Sample poster", StartPageHint = "The page shown when the app opens", MenuFixedFirst = "Always first", MenuFixedLast = "Always last", RecentSearches = "Recent Searches", SearchTitles = "Movies & Series", Similar = "More Like This", IptvConnected = "Connected", LiveBadge = "LIVE", PanelPlayback = "Playback", Details = "Details", SeeAll = "See All", Source = "Source", EpisodeNumber = "Episode {0}", SeasonNumber = "Season {0}", RuntimeMinutes = "{0} min", Favorite = "Favorite", EpisodeCount = "{0} episodes", RuntimeHoursMinutes = "{0}h {1}m", UpdateRequiredTitle = "Update required", Mute = "Mute", Unmute = "Unmute", EnterFullscreen = "Full screen", ExitFullscreen = "Exit full screen", LiveFormat = "Live TV poster format", FormatPortrait = "Portrait", FormatLandscape = "Landscape", FormatSquare = "Square", MenuAndLibrary = "Menu & library", Pause = "Pause", SkipBack10 = "Back 10 seconds", SkipForward10 = "Forward 10 seconds", PreviousEpisode = "Previous episode", NextEpisode = "Next episode", PickerSeasons = "Seasons", PickerSeason = "Season {0}", PickerEpisode = "Episode {0}", PickerMinutesLeft = "{0} min left", PickerContinue = "Continue", PickerNew = "New", PickerOngoing = "Ongoing", PickerKeyMove = "move", PickerKeySelect = "select", PickerKeyClose = "close", PickerKeyJump = "jump to number", PlayerEpisodes = "Episodes" },
        ["tr"] = new() { Back = "Geri", Appearance = "Görünüm", ThemeSystem = "Sistem", ThemeDark = "Koyu", ThemeLight = "Açık", ThemeOled = "Saf siyah", LabelHidden = "Gizli", LabelOver = "Üzerinde", LabelBelow = "Altında", PreviewTitle = "Örnek poster", StartPageHint = "Uygulama açıldığında gösterilecek sayfa", MenuFixedFirst = "Her zaman ilk sırada", MenuFixedLast = "Her zaman son sırada", RecentSearches = "Son Aramalar", SearchTitles = "Film ve Diziler", Similar = "Benzer Yapımlar", IptvConnected = "Bağlı", LiveBadge = "CANLI", PanelPlayback = "Oynatma", Details = "Detaylar", SeeAll = "Tümü", Source = "Kaynak", EpisodeNumber = "{0}. Bölüm", SeasonNumber = "{0}. Sezon", RuntimeMinutes = "{0} dk", Favorite = "Favori", EpisodeCount = "{0} bölüm", RuntimeHoursMinutes = "{0}s {1}dk", UpdateRequiredTitle = "Güncelleme gerekli", Mute = "Sesi kapat", Unmute = "Sesi aç", EnterFullscreen = "Tam ekran", ExitFullscreen = "Tam ekrandan çık", LiveFormat = "Canlı TV poster biçimi", FormatPortrait = "Dikey", FormatLandscape = "Yatay", FormatSquare = "Kare", MenuAndLibrary = "Menü ve kitaplık", Pause = "Duraklat", SkipBack10 = "10 saniye geri", SkipForward10 = "10 saniye ileri", PreviousEpisode = "Önceki bölüm", NextEpisode = "Sonraki bölüm", PickerSeasons = "Sezonlar", PickerSeason = "Sezon {0}", PickerEpisode = "Bölüm {0}", PickerMinutesLeft = "{0} dk kaldı", PickerContinue = "Devam et", PickerNew = "Yeni", PickerOngoing = "Devam ediyor", PickerKeyMove = "gez", PickerKeySelect = "seç", PickerKeyClose = "kapat", PickerKeyJump = "numaraya git", PlayerEpisodes = "Bölümler" },
        ["es"] = new() { Back = "Atrás", Appearance = "Apariencia", ThemeSystem = "Sistema", ThemeDark = "Oscuro", ThemeLight = "Claro", ThemeOled = "Negro puro", LabelHidden = "Oculto", LabelOver = "Encima", LabelBelow = "Debajo", PreviewTitle = "Póster de ejemplo", StartPageHint = "La página que se muestra al abrir la app", MenuFixedFirst = "Siempre primero", MenuFixedLast = "Siempre al final", RecentSearches = "Búsquedas Recientes", SearchTitles = "Películas y Series", Similar = "Títulos Similares", IptvConnected = "Conectado", LiveBadge = "EN VIVO", PanelPlayback = "Reproducción", Details = "Detalles", SeeAll = "Ver todo", Source = "Fuente", EpisodeNumber = "Episodio {0}", SeasonNumber = "Temporada {0}", RuntimeMinutes = "{0} min", Favorite = "Favorito", EpisodeCount = "{0} episodios", RuntimeHoursMinutes = "{0} h {1} min", UpdateRequiredTitle = "Actualización obligatoria", Mute = "Silenciar", Unmute = "Activar sonido", EnterFullscreen = "Pantalla completa", ExitFullscreen = "Salir de pantalla completa", LiveFormat = "Formato del póster de TV en directo", FormatPortrait = "Vertical", FormatLandscape = "Horizontal", FormatSquare = "Cuadrado", MenuAndLibrary = "Menú y biblioteca", Pause = "Pausa", SkipBack10 = "Retroceder 10 segundos", SkipForward10 = "Avanzar 10 segundos", PreviousEpisode = "Episodio anterior", NextEpisode = "Episodio siguiente", PickerSeasons = "Temporadas", PickerSeason = "Temporada {0}", PickerEpisode = "Episodio {0}", PickerMinutesLeft = "quedan {0} min", PickerContinue = "Continuar", PickerNew = "Nueva", PickerOngoing = "En emisión", PickerKeyMove = "mover", PickerKeySelect = "elegir", PickerKeyClose = "cerrar", PickerKeyJump = "ir al número", PlayerEpisodes = "Episodios" },
        ["fr"] = new() { Back = "Retour", Appearance = "Apparence", ThemeSystem = "Système", ThemeDark = "Sombre", ThemeLight = "Clair", ThemeOled = "Noir pur", LabelHidden = "Masqué", LabelOver = "Sur l'affiche", LabelBelow = "Dessous", PreviewTitle = "Affiche d’exemple", StartPageHint = "La page affichée à l'ouverture de l'app", MenuFixedFirst = "Toujours en premier", MenuFixedLast = "Toujours en dernier", RecentSearches = "Recherches Récentes", SearchTitles = "Films et Séries", Similar = "Titres Similaires", IptvConnected = "Connecté", LiveBadge = "EN DIRECT", PanelPlayback = "Lecture", Details = "Détails", SeeAll = "Tout voir", Source = "Source", EpisodeNumber = "Épisode {0}", SeasonNumber = "Saison {0}", RuntimeMinutes = "{0} min", Favorite = "Favori", EpisodeCount = "{0} épisodes", RuntimeHoursMinutes = "{0} h {1} min", UpdateRequiredTitle = "Mise à jour requise", Mute = "Couper le son", Unmute = "Activer le son", EnterFullscreen = "Plein écran", ExitFullscreen = "Quitter le plein écran", LiveFormat = "Format des affiches TV en direct", FormatPortrait = "Portrait", FormatLandscape = "Paysage", FormatSquare = "Carré", MenuAndLibrary = "Menu et bibliothèque", Pause = "Pause", SkipBack10 = "Reculer de 10 secondes", SkipForward10 = "Avancer de 10 secondes", PreviousEpisode = "Épisode précédent", NextEpisode = "Épisode suivant", PickerSeasons = "Saisons", PickerSeason = "Saison {0}", PickerEpisode = "Épisode {0}", PickerMinutesLeft = "{0} min restantes", PickerContinue = "Reprendre", PickerNew = "Nouvelle", PickerOngoing = "En cours", PickerKeyMove = "naviguer", PickerKeySelect = "choisir", PickerKeyClose = "fermer", PickerKeyJump = "aller au numéro", PlayerEpisodes = "Épisodes" },
        ["de"] = new() { Back = "Zurück", Appearance = "Darstellung", ThemeSystem = "System", ThemeDark = "Dunkel", ThemeLight = "Hell", ThemeOled = "Reines Schwarz", LabelHidden = "Aus", LabelOver = "Auf dem Poster", LabelBelow = "Darunter", PreviewTitle = "Beispielposter", StartPageHint = "Die Seite, die beim Start der App erscheint", MenuFixedFirst = "Immer an erster Stelle", MenuFixedLast = "Immer an letzter Stelle", RecentSearches = "Letzte Suchen", SearchTitles = "Filme & Serien", Similar = "Ähnliche Titel", IptvConnected = "Verbunden", LiveBadge = "LIVE", PanelPlayback = "Wiedergabe", Details = "Details", SeeAll = "Alle", Source = "Quelle", EpisodeNumber = "Folge {0}", SeasonNumber = "Staffel {0}", RuntimeMinutes = "{0} Min.", Favorite = "Favorit", EpisodeCount = "{0} Folgen", RuntimeHoursMinutes = "{0} Std. {1} Min.", UpdateRequiredTitle = "Update erforderlich", Mute = "Ton aus", Unmute = "Ton an", EnterFullscreen = "Vollbild", ExitFullscreen = "Vollbild beenden", LiveFormat = "Posterformat für Live-TV", FormatPortrait = "Hochformat", FormatLandscape = "Querformat", FormatSquare = "Quadratisch", MenuAndLibrary = "Menü & Bibliothek", Pause = "Pause", SkipBack10 = "10 Sekunden zurück", SkipForward10 = "10 Sekunden vor", PreviousEpisode = "Vorherige Folge", NextEpisode = "Nächste Folge", PickerSeasons = "Staffeln", PickerSeason = "Staffel {0}", PickerEpisode = "Folge {0}", PickerMinutesLeft = "noch {0} Min.", PickerContinue = "Weiterschauen", PickerNew = "Neu", PickerOngoing = "Läuft noch", PickerKeyMove = "bewegen", PickerKeySelect = "auswählen", PickerKeyClose = "schließen", PickerKeyJump = "zu Nummer springen", PlayerEpisodes = "Folgen" },
        ["it"] = new() { Back = "Indietro", Appearance = "Aspetto", ThemeSystem = "Sistema", ThemeDark = "Scuro", ThemeLight = "Chiaro", ThemeOled = "Nero puro", LabelHidden = "Nascosto", LabelOver = "Sul poster", LabelBelow = "Sotto", PreviewTitle = "Poster di esempio", StartPageHint = "La pagina mostrata all'apertura dell'app", MenuFixedFirst = "Sempre per prima", MenuFixedLast = "Sempre per ultima", RecentSearches = "Ricerche Recenti", SearchTitles = "Film e Serie", Similar = "Titoli Simili", IptvConnected = "Connesso", LiveBadge = "LIVE", PanelPlayback = "Riproduzione", Details = "Dettagli", SeeAll = "Vedi tutti", Source = "Fonte", EpisodeNumber = "Episodio {0}", SeasonNumber = "Stagione {0}", RuntimeMinutes = "{0} min", Favorite = "Preferito", EpisodeCount = "{0} episodi", RuntimeHoursMinutes = "{0} h {1} min", UpdateRequiredTitle = "Aggiornamento necessario", Mute = "Disattiva audio", Unmute = "Attiva audio", EnterFullscreen = "Schermo intero", ExitFullscreen = "Esci da schermo intero", LiveFormat = "Formato poster TV in diretta", FormatPortrait = "Verticale", FormatLandscape = "Orizzontale", FormatSquare = "Quadrato", MenuAndLibrary = "Menu e libreria", Pause = "Pausa", SkipBack10 = "Indietro di 10 secondi", SkipForward10 = "Avanti di 10 secondi", PreviousEpisode = "Episodio precedente", NextEpisode = "Episodio successivo", PickerSeasons = "Stagioni", PickerSeason = "Stagione {0}", PickerEpisode = "Episodio {0}", PickerMinutesLeft = "mancano {0} min", PickerContinue = "Riprendi", PickerNew = "Nuova", PickerOngoing = "In corso", PickerKeyMove = "sposta", PickerKeySelect = "scegli", PickerKeyClose = "chiudi", PickerKeyJump = "vai al numero", PlayerEpisodes = "Episodi" },
        ["pt"] = new() { Back = "Voltar", Appearance = "Aparência", ThemeSystem = "Sistema", ThemeDark = "Escuro", ThemeLight = "Claro", ThemeOled = "Preto puro", LabelHidden = "Oculto", LabelOver = "No pôster", LabelBelow = "Abaixo", PreviewTitle = "Pôster de exemplo", StartPageHint = "A página exibida ao abrir o app", MenuFixedFirst = "Sempre em primeiro", MenuFixedLast = "Sempre por último", RecentSearches = "Buscas Recentes", SearchTitles = "Filmes e Séries", Similar = "Títulos Semelhantes", IptvConnected = "Conectado", LiveBadge = "AO VIVO", PanelPlayback = "Reprodução", Details = "Detalhes", SeeAll = "Ver tudo", Source = "Fonte", EpisodeNumber = "Episódio {0}", SeasonNumber = "Temporada {0}", RuntimeMinutes = "{0} min", Favorite = "Favorito", EpisodeCount = "{0} episódios", RuntimeHoursMinutes = "{0} h {1} min", UpdateRequiredTitle = "Atualização obrigatória", Mute = "Silenciar", Unmute = "Ativar som", EnterFullscreen = "Tela cheia", ExitFullscreen = "Sair da tela cheia", LiveFormat = "Formato do pôster da TV ao vivo", FormatPortrait = "Vertical", FormatLandscape = "Horizontal", FormatSquare = "Quadrado", MenuAndLibrary = "Menu e biblioteca", Pause = "Pausar", SkipBack10 = "Voltar 10 segundos", SkipForward10 = "Avançar 10 segundos", PreviousEpisode = "Episódio anterior", NextEpisode = "Próximo episódio", PickerSeasons = "Temporadas", PickerSeason = "Temporada {0}", PickerEpisode = "Episódio {0}", PickerMinutesLeft = "faltam {0} min", PickerContinue = "Continuar", PickerNew = "Nova", PickerOngoing = "Em exibição", PickerKeyMove = "navegar", PickerKeySelect = "selecionar", PickerKeyClose = "fechar", PickerKeyJump = "ir para o número", PlayerEpisodes = "Episódios" },
        ["id"] = new() { Back = "Kembali", Appearance = "Tampilan", ThemeSystem = "Sistem", ThemeDark = "Gelap", ThemeLight = "Terang", ThemeOled = "Hitam pekat", LabelHidden = "Tersembunyi", LabelOver = "Di poster", LabelBelow = "Di bawah", PreviewTitle = "Contoh poster", StartPageHint = "Halaman yang tampil saat aplikasi dibuka", MenuFixedFirst = "Selalu paling atas", MenuFixedLast = "Selalu paling bawah", RecentSearches = "Pencarian Terbaru", SearchTitles = "Film & Serial", Similar = "Judul Serupa", IptvConnected = "Terhubung", LiveBadge = "LANGSUNG", PanelPlayback = "Pemutaran", Details = "Detail", SeeAll = "Lihat Semua", Source = "Sumber", EpisodeNumber = "Episode {0}", SeasonNumber = "Musim {0}", RuntimeMinutes = "{0} mnt", Favorite = "Favorit", EpisodeCount = "{0} episode", RuntimeHoursMinutes = "{0} j {1} mnt", UpdateRequiredTitle = "Pembaruan diperlukan", Mute = "Bisukan", Unmute = "Bunyikan", EnterFullscreen = "Layar penuh", ExitFullscreen = "Keluar dari layar penuh", LiveFormat = "Format poster TV Langsung", FormatPortrait = "Potret", FormatLandscape = "Lanskap", FormatSquare = "Persegi", MenuAndLibrary = "Menu & pustaka", Pause = "Jeda", SkipBack10 = "Mundur 10 detik", SkipForward10 = "Maju 10 detik", PreviousEpisode = "Episode sebelumnya", NextEpisode = "Episode berikutnya", PickerSeasons = "Musim", PickerSeason = "Musim {0}", PickerEpisode = "Episode {0}", PickerMinutesLeft = "sisa {0} mnt", PickerContinue = "Lanjutkan", PickerNew = "Baru", PickerOngoing = "Sedang tayang", PickerKeyMove = "gerak", PickerKeySelect = "pilih", PickerKeyClose = "tutup", PickerKeyJump = "lompat ke nomor", PlayerEpisodes = "Episode" },
        ["ar"] = new() { Back = "رجوع", Appearance = "المظهر", ThemeSystem = "النظام", ThemeDark = "داكن", ThemeLight = "فاتح", ThemeOled = "أسود خالص", LabelHidden = "مخفي", LabelOver = "على الملصق", LabelBelow = "أسفل", PreviewTitle = "ملصق نموذجي", StartPageHint = "الصفحة التي تظهر عند فتح التطبيق", MenuFixedFirst = "دائمًا في المقدمة", MenuFixedLast = "دائمًا في النهاية", RecentSearches = "عمليات البحث الأخيرة", SearchTitles = "الأفلام والمسلسلات", Similar = "أعمال مشابهة", IptvConnected = "متصل", LiveBadge = "مباشر", PanelPlayback = "التشغيل", Details = "التفاصيل", SeeAll = "الكل", Source = "المصدر", EpisodeNumber = "الحلقة {0}", SeasonNumber = "الموسم {0}", RuntimeMinutes = "{0} د", Favorite = "المفضلة", EpisodeCount = "{0} حلقة", RuntimeHoursMinutes = "{0} س {1} د", UpdateRequiredTitle = "التحديث مطلوب", Mute = "كتم الصوت", Unmute = "إلغاء كتم الصوت", EnterFullscreen = "ملء الشاشة", ExitFullscreen = "الخروج من ملء الشاشة", LiveFormat = "شكل ملصقات البث المباشر", FormatPortrait = "عمودي", FormatLandscape = "أفقي", FormatSquare = "مربع", MenuAndLibrary = "القائمة والمكتبة", Pause = "إيقاف مؤقت", SkipBack10 = "رجوع 10 ثوانٍ", SkipForward10 = "تقديم 10 ثوانٍ", PreviousEpisode = "الحلقة السابقة", NextEpisode = "الحلقة التالية", PickerSeasons = "المواسم", PickerSeason = "الموسم {0}", PickerEpisode = "الحلقة {0}", PickerMinutesLeft = "متبقٍ {0} د", PickerContinue = "متابعة", PickerNew = "جديد", PickerOngoing = "مستمر", PickerKeyMove = "تنقّل", PickerKeySelect = "اختيار", PickerKeyClose = "إغلاق", PickerKeyJump = "الانتقال إلى رقم", PlayerEpisodes = "الحلقات" },
        ["ru"] = new() { Back = "Назад", Appearance = "Оформление", ThemeSystem = "Системная", ThemeDark = "Тёмная", ThemeLight = "Светлая", ThemeOled = "Чисто чёрная", LabelHidden = "Скрыто", LabelOver = "На постере", LabelBelow = "Под постером", PreviewTitle = "Пример постера", StartPageHint = "Страница, которая открывается при запуске", MenuFixedFirst = "Всегда первым", MenuFixedLast = "Всегда последним", RecentSearches = "Недавние запросы", SearchTitles = "Фильмы и сериалы", Similar = "Похожие", IptvConnected = "Подключено", LiveBadge = "ЭФИР", PanelPlayback = "Воспроизведение", Details = "Подробнее", SeeAll = "Все", Source = "Источник", EpisodeNumber = "Серия {0}", SeasonNumber = "Сезон {0}", RuntimeMinutes = "{0} мин", Favorite = "Избранное", EpisodeCount = "{0} серий", RuntimeHoursMinutes = "{0} ч {1} мин", UpdateRequiredTitle = "Требуется обновление", Mute = "Выключить звук", Unmute = "Включить звук", EnterFullscreen = "Во весь экран", ExitFullscreen = "Выйти из полноэкранного режима", LiveFormat = "Формат постеров ТВ", FormatPortrait = "Вертикальный", FormatLandscape = "Горизонтальный", FormatSquare = "Квадратный", MenuAndLibrary = "Меню и библиотека", Pause = "Пауза", SkipBack10 = "Назад на 10 секунд", SkipForward10 = "Вперёд на 10 секунд", PreviousEpisode = "Предыдущая серия", NextEpisode = "Следующая серия", PickerSeasons = "Сезоны", PickerSeason = "Сезон {0}", PickerEpisode = "Серия {0}", PickerMinutesLeft = "осталось {0} мин", PickerContinue = "Продолжить", PickerNew = "Новый", PickerOngoing = "Выходит", PickerKeyMove = "перемещение", PickerKeySelect = "выбор", PickerKeyClose = "закрыть", PickerKeyJump = "перейти к номеру", PlayerEpisodes = "Серии" },
    };

    // a device language without its own table falls back to English
    public static AuraStrings Ui =>
        Table.TryGetValue(AppConfig.DeviceLocale, out AuraStrings? s) ? s : Table["en"];
}
