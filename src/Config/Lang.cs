/*
 * Holds the translated labels for three settings areas: menu locking and search, music, and player
 * preferences. Each record keeps a static table of one instance per language code, built once on
 * first use of that type. Its Ui property looks up AppConfig.DeviceLocale in that table and falls
 * back to the "en" entry when the code is absent. Because every label is a required init property,
 * a table entry that leaves out a string does not compile. A new language therefore needs a
 * complete entry in each table.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Renteno.Config;

/// MENU BLOCKING SETTINGS STRINGS
[SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("ReSharper", "PropertyCanBeMadeInitOnly.Global")]
public sealed record MenuLockStrings
{
    /// <summary>
    /// Keys are lowercase two-letter codes compared with the dictionary's default case-sensitive
    /// ordinal comparer. A locale value such as "EN" or "en-US" finds no entry and ends up on
    /// English. With indexer-style initializers, a repeated key replaces the earlier entry instead
    /// of throwing.
    /// </summary>
    private static readonly Dictionary<string, MenuLockStrings> Table = new()
    {
        ["en"] = new MenuLockStrings
        {
            LockedFormat = "{0} is locked", Lock = "Lock",
            LockPin = "Lock PIN", LockPinHint = "Locked items stay hidden until the PIN is entered",
            RemovePin = "Remove PIN", SearchHeader = "Search",
            ClearSearchHistory = "Clear search history", SearchHistoryCleared = "Cleared"
        },
        ["tr"] = new MenuLockStrings
        {
            LockedFormat = "{0} kilitli", Lock = "Kilitle",
            LockPin = "Kilit PIN'i", LockPinHint = "Kilitli öğeler PIN girilene kadar gizli kalır",
            RemovePin = "PIN'i kaldır", SearchHeader = "Arama",
            ClearSearchHistory = "Arama geçmişini temizle", SearchHistoryCleared = "Temizlendi"
        },
        ["es"] = new MenuLockStrings
        {
            LockedFormat = "La sección {0} está bloqueada", Lock = "Bloquear",
            LockPin = "PIN de bloqueo", LockPinHint = "Los elementos bloqueados siguen ocultos hasta introducir el PIN",
            RemovePin = "Quitar PIN", SearchHeader = "Búsqueda",
            ClearSearchHistory = "Borrar historial de búsqueda", SearchHistoryCleared = "Borrado"
        },
        ["fr"] = new MenuLockStrings
        {
            LockedFormat = "La section {0} est verrouillée", Lock = "Verrouiller",
            LockPin = "Code de verrouillage", LockPinHint = "Les éléments verrouillés restent masqués jusqu'à la saisie du code",
            RemovePin = "Supprimer le code PIN", SearchHeader = "Recherche",
            ClearSearchHistory = "Effacer l'historique de recherche", SearchHistoryCleared = "Effacé"
        },
        ["de"] = new MenuLockStrings
        {
            LockedFormat = "{0} ist gesperrt", Lock = "Sperren",
            LockPin = "Sperr-PIN", LockPinHint = "Gesperrte Bereiche bleiben ausgeblendet, bis die PIN eingegeben wird",
            RemovePin = "PIN entfernen", SearchHeader = "Suche",
            ClearSearchHistory = "Suchverlauf löschen", SearchHistoryCleared = "Gelöscht"
        },
        ["it"] = new MenuLockStrings
        {
            LockedFormat = "La sezione {0} è bloccata", Lock = "Blocca",
            LockPin = "PIN di blocco", LockPinHint = "Gli elementi bloccati restano nascosti finché non si inserisce il PIN",
            RemovePin = "Rimuovi PIN", SearchHeader = "Ricerca",
            ClearSearchHistory = "Cancella cronologia ricerche", SearchHistoryCleared = "Cancellata"
        },
        ["pt"] = new MenuLockStrings
        {
            LockedFormat = "A seção {0} está bloqueada", Lock = "Bloquear",
            LockPin = "PIN de bloqueio", LockPinHint = "Os itens bloqueados ficam ocultos até o PIN ser digitado",
            RemovePin = "Remover PIN", SearchHeader = "Pesquisa",
            ClearSearchHistory = "Limpar histórico de pesquisa", SearchHistoryCleared = "Limpo"
        },
        ["id"] = new MenuLockStrings
        {
            LockedFormat = "{0} terkunci", Lock = "Kunci",
            LockPin = "PIN kunci", LockPinHint = "Item yang terkunci tetap tersembunyi sampai PIN dimasukkan",
            RemovePin = "Hapus PIN", SearchHeader = "Pencarian",
            ClearSearchHistory = "Hapus riwayat pencarian", SearchHistoryCleared = "Dihapus"
        },
        ["ar"] = new MenuLockStrings
        {
            LockedFormat = "قسم {0} مقفل", Lock = "قفل",
            LockPin = "رمز القفل", LockPinHint = "تبقى العناصر المقفلة مخفية حتى إدخال الرمز",
            RemovePin = "إزالة الرمز", SearchHeader = "البحث",
            ClearSearchHistory = "مسح سجل البحث", SearchHistoryCleared = "تم المسح"
        },
        ["ru"] = new MenuLockStrings
        {
            LockedFormat = "Раздел «{0}» заблокирован", Lock = "Заблокировать",
            LockPin = "PIN блокировки", LockPinHint = "Заблокированные разделы скрыты до ввода PIN",
            RemovePin = "Удалить PIN-код", SearchHeader = "Поиск",
            ClearSearchHistory = "Очистить историю поиска", SearchHistoryCleared = "Очищено"
        }
    };

    /// <summary>
    /// Evaluated on every access rather than cached, so a change to DeviceLocale shows up on the
    /// next read. Callers asking for the same language receive the same shared instance from the
    /// table. For example, "ru" returns the Russian entry, while an unlisted code such as "ja"
    /// returns Table["en"].
    /// </summary>
    public static MenuLockStrings Ui => Table.TryGetValue(AppConfig.DeviceLocale, out var s) ? s : Table["en"];
    /// <summary>
    /// A composite format string whose {0} receives the item name in LockedTitle. Translations may
    /// move the placeholder or wrap it in quotes, as the Russian entry does. A {1} or a lone brace
    /// would make string.Format throw FormatException, because only one argument is ever passed.
    /// </summary>
    public required string LockedFormat { get; init; }
    public required string Lock { get; init; }
    public required string LockPin { get; init; }
    /// <summary>
    /// Explanatory text shown alongside the PIN setting. It is plain text, so no placeholder is
    /// involved.
    /// </summary>
    public required string LockPinHint { get; init; }
    public required string RemovePin { get; init; }
    public required string SearchHeader { get; init; }
    /// <summary>
    /// Paired with SearchHistoryCleared, which is the short confirmation shown once clearing has
    /// happened.
    /// </summary>
    public required string ClearSearchHistory { get; init; }
    public required string SearchHistoryCleared { get; init; }
    /// <summary>
    /// Fills LockedFormat with the given name using the current culture. For example, "Music" gives
    /// "Music is locked" in English and "Раздел «Music» заблокирован" in Russian. A null name is
    /// formatted as an empty string.
    /// </summary>
    public string LockedTitle(string name) => string.Format(LockedFormat, name);
}

/// MUSIC SETTINGS STRINGS

[SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("ReSharper", "PropertyCanBeMadeInitOnly.Global")]
public sealed record MusicStrings
{
    /// <summary>
    /// Contains the same ten language codes as the other tables. The listing order differs, but
    /// dictionary lookup does not depend on order.
    /// </summary>
    private static readonly Dictionary<string, MusicStrings> Table = new()
    {
        ["en"] = new MusicStrings { Music = "Music" },
        ["tr"] = new MusicStrings { Music = "Müzik" },
        ["ar"] = new MusicStrings { Music = "موسيقى" },
        ["de"] = new MusicStrings { Music = "Musik" },
        ["es"] = new MusicStrings { Music = "Música" },
        ["fr"] = new MusicStrings { Music = "Musique" },
        ["id"] = new MusicStrings { Music = "Musik" },
        ["it"] = new MusicStrings { Music = "Musica" },
        ["pt"] = new MusicStrings { Music = "Música" },
        ["ru"] = new MusicStrings { Music = "Музыка" },
    };

    /// <summary>
    /// Uses the same lookup-and-fallback rule as the other records. An unmatched locale yields the
    /// English "Music".
    /// </summary>
    public static MusicStrings Ui => Table.TryGetValue(AppConfig.DeviceLocale, out var s) ? s : Table["en"];
    /// <summary>
    /// This is the only label in the record, so each table entry sets just this one string.
    /// </summary>
    public required string Music { get; init; }
}


/// PLAYER PREFERENCES SETTINGS

[SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("ReSharper", "PropertyCanBeMadeInitOnly.Global")]
public sealed record PlayerPrefStrings
{
    /// <summary>
    /// Each entry sets fifteen labels: the section title, two remember toggles, two colour-picker
    /// headings and ten colour names. The colour names are reached through ColorName rather than
    /// read directly.
    /// </summary>
    private static readonly Dictionary<string, PlayerPrefStrings> Table = new()
    {
        ["en"] = new PlayerPrefStrings
        {
            Player = "Player", RememberSpeed = "Remember last speed", RememberAspect = "Remember last aspect",
            TextColor = "Text colour", BackgroundColor = "Background colour",
            White = "White", Yellow = "Yellow", Green = "Green", Cyan = "Cyan", Blue = "Blue",
            Pink = "Pink", Red = "Red", Black = "Black", Gray = "Grey"
        },
        ["tr"] = new PlayerPrefStrings
        {
            Player = "Oynatıcı", RememberSpeed = "Son hızı hatırla", RememberAspect = "Son görüntüyü hatırla",
            TextColor = "Yazı rengi", BackgroundColor = "Arka plan rengi",
            White = "Beyaz", Yellow = "Sarı", Green = "Yeşil", Cyan = "Camgöbeği", Blue = "Mavi",
            Pink = "Pembe", Red = "Kırmızı", Black = "Siyah", Gray = "Gri"
        },
        ["es"] = new PlayerPrefStrings
        {
            Player = "Reproductor", RememberSpeed = "Recordar la última velocidad", RememberAspect = "Recordar la última relación de aspecto",
            TextColor = "Color del texto", BackgroundColor = "Color del fondo",
            White = "Blanco", Yellow = "Amarillo", Green = "Verde", Cyan = "Cian", Blue = "Azul",
            Pink = "Rosa", Red = "Rojo", Black = "Negro", Gray = "Gris"
        },
        ["fr"] = new PlayerPrefStrings
        {
            Player = "Lecteur", RememberSpeed = "Mémoriser la dernière vitesse", RememberAspect = "Mémoriser le dernier format d'image",
            TextColor = "Couleur du texte", BackgroundColor = "Couleur du fond",
            White = "Blanc", Yellow = "Jaune", Green = "Vert", Cyan = "Cyan", Blue = "Bleu",
            Pink = "Rose", Red = "Rouge", Black = "Noir", Gray = "Gris"
        },
        ["de"] = new PlayerPrefStrings
        {
            Player = "Player", RememberSpeed = "Letzte Geschwindigkeit merken", RememberAspect = "Letztes Bildformat merken",
            TextColor = "Textfarbe", BackgroundColor = "Hintergrundfarbe",
            White = "Weiß", Yellow = "Gelb", Green = "Grün", Cyan = "Cyan", Blue = "Blau",
            Pink = "Pink", Red = "Rot", Black = "Schwarz", Gray = "Grau"
        },
        ["it"] = new PlayerPrefStrings
        {
            Player = "Lettore", RememberSpeed = "Ricorda l'ultima velocità", RememberAspect = "Ricorda l'ultimo formato",
            TextColor = "Colore del testo", BackgroundColor = "Colore dello sfondo",
            White = "Bianco", Yellow = "Giallo", Green = "Verde", Cyan = "Ciano", Blue = "Blu",
            Pink = "Rosa", Red = "Rosso", Black = "Nero", Gray = "Grigio"
        },
        ["pt"] = new PlayerPrefStrings
        {
            Player = "Player", RememberSpeed = "Lembrar a última velocidade", RememberAspect = "Lembrar o último formato de tela",
            TextColor = "Cor do texto", BackgroundColor = "Cor do fundo",
            White = "Branco", Yellow = "Amarelo", Green = "Verde", Cyan = "Ciano", Blue = "Azul",
            Pink = "Rosa", Red = "Vermelho", Black = "Preto", Gray = "Cinza"
        },
        ["id"] = new PlayerPrefStrings
        {
            Player = "Pemutar", RememberSpeed = "Ingat kecepatan terakhir", RememberAspect = "Ingat rasio aspek terakhir",
            TextColor = "Warna teks", BackgroundColor = "Warna latar",
            White = "Putih", Yellow = "Kuning", Green = "Hijau", Cyan = "Sian", Blue = "Biru",
            Pink = "Merah muda", Red = "Merah", Black = "Hitam", Gray = "Abu-abu"
        },
        ["ar"] = new PlayerPrefStrings
        {
            Player = "المشغّل", RememberSpeed = "تذكّر آخر سرعة", RememberAspect = "تذكّر آخر نسبة عرض",
            TextColor = "لون النص", BackgroundColor = "لون الخلفية",
            White = "أبيض", Yellow = "أصفر", Green = "أخضر", Cyan = "سماوي", Blue = "أزرق",
            Pink = "وردي", Red = "أحمر", Black = "أسود", Gray = "رمادي"
        },
        ["ru"] = new PlayerPrefStrings
        {
            Player = "Плеер", RememberSpeed = "Запоминать последнюю скорость", RememberAspect = "Запоминать последний формат кадра",
            TextColor = "Цвет текста", BackgroundColor = "Цвет фона",
            White = "Белый", Yellow = "Жёлтый", Green = "Зелёный", Cyan = "Голубой", Blue = "Синий",
            Pink = "Розовый", Red = "Красный", Black = "Чёрный", Gray = "Серый"
        }
    };

    /// <summary>
    /// An unknown or differently cased locale returns the English entry. In that case every colour
    /// name and heading comes out in English.
    /// </summary>
    public static PlayerPrefStrings Ui => Table.TryGetValue(AppConfig.DeviceLocale, out var s) ? s : Table["en"];
    public required string Player { get; init; }
    public required string RememberSpeed { get; init; }
    /// <summary>
    /// Label for the toggle that keeps the last aspect setting. Translations name it variously as
    /// aspect ratio, picture format or screen format.
    /// </summary>
    public required string RememberAspect { get; init; }
    /// <summary>
    /// TextColor and BackgroundColor are the headings; the colour properties below are the choices
    /// listed under them.
    /// </summary>
    public required string TextColor { get; init; }
    public required string BackgroundColor { get; init; }
    public required string White { get; init; }
    public required string Yellow { get; init; }
    public required string Green { get; init; }
    public required string Cyan { get; init; }
    public required string Blue { get; init; }
    /// <summary>
    /// Shown for the internal key "magenta", not "pink"; ColorName makes that mapping.
    /// </summary>
    public required string Pink { get; init; }
    public required string Red { get; init; }
    public required string Black { get; init; }
    /// <summary>
    /// English spells this label "Grey", but its key in ColorName is "gray".
    /// </summary>
    public required string Gray { get; init; }
    /// <summary>
    /// Maps an internal lowercase colour key to this language's label through a case-sensitive
    /// string switch. For example, with German strings "magenta" returns "Pink" and "gray" returns
    /// "Grau". Any other value, such as "orange" or "White", falls to the discard arm and is
    /// returned unchanged, so the raw key is displayed. A null key also reaches the discard arm and
    /// comes back as null.
    /// </summary>
    public string ColorName(string key) => key switch
    {
        "white" => White, "yellow" => Yellow, "green" => Green, "cyan" => Cyan, "blue" => Blue,
        "magenta" => Pink, "red" => Red, "black" => Black, "gray" => Gray, _ => key,
    };
}
