/*
 * Holds the M3U import panel's text as one record per language, kept in a private table keyed by
 * language code. Ui returns the record whose key equals AppConfig.DeviceLocale exactly and
 * otherwise falls back to "en", so a code such as "en-US" or "de-DE" gets English text.
 * Count-bearing phrases map a plural category to a template with one {0} slot. The caller picks
 * the category, then hands that template and the count to Format. Format first turns the count
 * into a grouped digit string, so 12345 gives "12,345 added" under "en" and "12.345 hinzugefügt"
 * under "de".
 */
using System.Globalization;

namespace Renteno.Config;

/// <summary>
/// What the M3U import panel says - the open dialog's title and filters, the file card (pick, size cap, reading), and how a finished import
/// reads: "{n} added", "{n} broken lines skipped", "{n} temporary links" plus a per-problem list ("Line 4 - No address").
/// Count-bearing phrases are keyed by plural category ("one", "other", and "zero", "two", "few", "many" where a language uses them).
/// </summary>
public sealed record IptvFileStrings
{
    /// <summary>
    /// Names the kind of import source. Each language keeps the literal "M3U" inside its wording,
    /// as in "M3U-Datei" or "Archivo M3U", so the format name reads the same in every language.
    /// </summary>
    public required string KindFile { get; init; }

    /// <summary>
    /// Caption for the file card's chosen-file field. It is a plain noun with no placeholder, and
    /// in several languages it is KindFile without the format name.
    /// </summary>
    public required string FileLabel { get; init; }

    /// <summary>
    /// Text of the button that opens the file picker. Every entry ends in a single ellipsis
    /// character rather than three dots, so the same character should be kept when a language is
    /// added.
    /// </summary>
    public required string PickFile { get; init; }

    /// <summary>
    /// Validation message for an import started before any file has been picked. It takes no
    /// arguments, so it can be shown as it stands.
    /// </summary>
    public required string NoFile { get; init; }

    /// <summary>
    /// Rejection message for a file above the size cap. The "8 MB" figure is fixed text in every
    /// entry, written as "8 Mo" in French and "8 МБ" in Russian, and is not a format slot, so
    /// changing the figure means editing all ten languages together.
    /// </summary>
    public required string TooLarge { get; init; }

    /// <summary>
    /// Rejection message for a picked file that is not an M3U list. The record holds only the
    /// wording, not the test that decides it.
    /// </summary>
    public required string NotM3u { get; init; }

    /// <summary>
    /// Error for a file that could not be read. It has no placeholder, so no cause or path can be
    /// shown inside it.
    /// </summary>
    public required string ReadFailed { get; init; }

    /// <summary>
    /// Progress text shown while the file is being read. Like PickFile, it ends in a single
    /// ellipsis character.
    /// </summary>
    public required string Reading { get; init; }

    /// <summary>
    /// Display name for the open dialog's filter that narrows the listing to M3U lists. The
    /// extension patterns paired with it are not stored in this record.
    /// </summary>
    public required string FilterM3u { get; init; }

    /// <summary>
    /// Display name for the dialog filter that lists every file, the counterpart to FilterM3u.
    /// </summary>
    public required string FilterAll { get; init; }

    /// <summary>"{0} entries", keyed by plural category.</summary>
    public required IReadOnlyDictionary<string, string> Entries { get; init; }

    /// <summary>"{0} added", keyed by plural category.</summary>
    public required IReadOnlyDictionary<string, string> Added { get; init; }

    /// <summary>"{0} broken lines skipped", keyed by plural category.</summary>
    public required IReadOnlyDictionary<string, string> Skipped { get; init; }

    /// <summary>"{0} temporary links", keyed by plural category.</summary>
    public required IReadOnlyDictionary<string, string> ExpiringCount { get; init; }

    /// <summary>"+{0} more".</summary>
    public required string More { get; init; }

    /// <summary>"Line {0}".</summary>
    public required string Line { get; init; }

    public required string ReasonMissing { get; init; }

    /// <summary>
    /// Reason text for an entry whose address is present but not valid. This keeps it apart from
    /// ReasonMissing, which is for an absent address.
    /// </summary>
    public required string ReasonBad { get; init; }

    /// <summary>
    /// Reason text for an entry whose link is temporary. Its wording says only that the link may
    /// expire, which presents it as a warning rather than as a broken line.
    /// </summary>
    public required string ReasonExpiring { get; init; }

    /// <summary>Panel text in the device's language, English when it has no table for that language.</summary>
    public static IptvFileStrings Ui => Table.TryGetValue(AppConfig.DeviceLocale, out var t) ? t : Table["en"];

    /// <summary>Fills a count-bearing template with the count, grouped the way the device's language writes numbers.</summary>
    public static string Format(string template, int n)
        => string.Format(CultureInfo.InvariantCulture, template, n.ToString("N0", CultureInfo.GetCultureInfo(AppConfig.DeviceLocale)));

    /// <summary>
    /// Ten language records keyed by code. Ui looks keys up exactly, with the default
    /// case-sensitive comparer, and falls back to "en"; removing that entry would make Ui throw
    /// KeyNotFoundException for any unlisted locale. Every count dictionary has "other". English,
    /// Turkish, German, Spanish, French, Italian and Portuguese add "one", Arabic has all six
    /// categories, Russian has "one", "few" and "many", and Indonesian has only "other". Arabic,
    /// Russian and Turkish repeat one template in each category, so the category picked never
    /// changes their wording.
    /// </summary>
    private static readonly Dictionary<string, IptvFileStrings> Table = new()
    {
        ["en"] = new()
        {
            KindFile = "M3U file",
            FileLabel = "File",
            PickFile = "Choose file…",
            NoFile = "Choose a file first.",
            TooLarge = "This file is too large (8 MB at most).",
            NotM3u = "This file is not an M3U list.",
            ReadFailed = "The file could not be read.",
            Reading = "Reading the file…",
            FilterM3u = "M3U lists",
            FilterAll = "All files",
            Entries = new Dictionary<string, string> { ["one"] = "{0} entry", ["other"] = "{0} entries" },
            Added = new Dictionary<string, string> { ["one"] = "{0} added", ["other"] = "{0} added" },
            Skipped = new Dictionary<string, string> { ["one"] = "{0} broken line skipped", ["other"] = "{0} broken lines skipped" },
            ExpiringCount = new Dictionary<string, string> { ["one"] = "{0} temporary link", ["other"] = "{0} temporary links" },
            More = "+{0} more",
            Line = "Line {0}",
            ReasonMissing = "No address",
            ReasonBad = "Invalid address",
            ReasonExpiring = "Temporary link — may expire",
        },
        ["tr"] = new()
        {
            KindFile = "M3U dosyası",
            FileLabel = "Dosya",
            PickFile = "Dosya seç…",
            NoFile = "Önce bir dosya seçin.",
            TooLarge = "Dosya çok büyük (en fazla 8 MB).",
            NotM3u = "Bu dosya bir M3U listesi değil.",
            ReadFailed = "Dosya okunamadı.",
            Reading = "Dosya okunuyor…",
            FilterM3u = "M3U listeleri",
            FilterAll = "Tüm dosyalar",
            Entries = new Dictionary<string, string> { ["one"] = "{0} kayıt", ["other"] = "{0} kayıt" },
            Added = new Dictionary<string, string> { ["one"] = "{0} eklendi", ["other"] = "{0} eklendi" },
            Skipped = new Dictionary<string, string> { ["one"] = "{0} bozuk satır atlandı", ["other"] = "{0} bozuk satır atlandı" },
            ExpiringCount = new Dictionary<string, string> { ["one"] = "{0} geçici bağlantı", ["other"] = "{0} geçici bağlantı" },
            More = "+{0} daha",
            Line = "Satır {0}",
            ReasonMissing = "Adres yok",
            ReasonBad = "Geçersiz adres",
            ReasonExpiring = "Geçici bağlantı — süresi dolabilir",
        },
        ["ar"] = new()
        {
            KindFile = "ملف M3U",
            FileLabel = "الملف",
            PickFile = "اختر ملفًا…",
            NoFile = "اختر ملفًا أولاً.",
            TooLarge = "الملف كبير جدًا (8 ميغابايت كحد أقصى).",
            NotM3u = "هذا الملف ليس قائمة M3U.",
            ReadFailed = "تعذّرت قراءة الملف.",
            Reading = "جارٍ قراءة الملف…",
            FilterM3u = "قوائم M3U",
            FilterAll = "كل الملفات",
            Entries = new Dictionary<string, string>
            {
                ["zero"] = "الإدخالات: {0}", ["one"] = "الإدخالات: {0}", ["two"] = "الإدخالات: {0}", ["few"] = "الإدخالات: {0}", ["many"] = "الإدخالات: {0}", ["other"] = "الإدخالات: {0}",
            },
            Added = new Dictionary<string, string>
            {
                ["zero"] = "المُضاف: {0}", ["one"] = "المُضاف: {0}", ["two"] = "المُضاف: {0}", ["few"] = "المُضاف: {0}", ["many"] = "المُضاف: {0}", ["other"] = "المُضاف: {0}",
            },
            Skipped = new Dictionary<string, string>
            {
                ["zero"] = "الأسطر التالفة المتخطاة: {0}", ["one"] = "الأسطر التالفة المتخطاة: {0}", ["two"] = "الأسطر التالفة المتخطاة: {0}", ["few"] = "الأسطر التالفة المتخطاة: {0}", ["many"] = "الأسطر التالفة المتخطاة: {0}", ["other"] = "الأسطر التالفة المتخطاة: {0}",
            },
            ExpiringCount = new Dictionary<string, string>
            {
                ["zero"] = "الروابط المؤقتة: {0}", ["one"] = "الروابط المؤقتة: {0}", ["two"] = "الروابط المؤقتة: {0}", ["few"] = "الروابط المؤقتة: {0}", ["many"] = "الروابط المؤقتة: {0}", ["other"] = "الروابط المؤقتة: {0}",
            },
            More = "+{0} أخرى",
            Line = "سطر {0}",
            ReasonMissing = "لا يوجد عنوان",
            ReasonBad = "عنوان غير صالح",
            ReasonExpiring = "رابط مؤقت — قد تنتهي صلاحيته",
        },
        ["de"] = new()
        {
            KindFile = "M3U-Datei",
            FileLabel = "Datei",
            PickFile = "Datei auswählen…",
            NoFile = "Wähle zuerst eine Datei.",
            TooLarge = "Die Datei ist zu groß (höchstens 8 MB).",
            NotM3u = "Diese Datei ist keine M3U-Liste.",
            ReadFailed = "Die Datei konnte nicht gelesen werden.",
            Reading = "Datei wird gelesen…",
            FilterM3u = "M3U-Listen",
            FilterAll = "Alle Dateien",
            Entries = new Dictionary<string, string> { ["one"] = "{0} Eintrag", ["other"] = "{0} Einträge" },
            Added = new Dictionary<string, string> { ["one"] = "{0} hinzugefügt", ["other"] = "{0} hinzugefügt" },
            Skipped = new Dictionary<string, string> { ["one"] = "{0} fehlerhafte Zeile übersprungen", ["other"] = "{0} fehlerhafte Zeilen übersprungen" },
            ExpiringCount = new Dictionary<string, string> { ["one"] = "{0} temporärer Link", ["other"] = "{0} temporäre Links" },
            More = "+{0} weitere",
            Line = "Zeile {0}",
            ReasonMissing = "Keine Adresse",
            ReasonBad = "Ungültige Adresse",
            ReasonExpiring = "Temporärer Link — kann ablaufen",
        },
        ["es"] = new()
        {
            KindFile = "Archivo M3U",
            FileLabel = "Archivo",
            PickFile = "Elegir archivo…",
            NoFile = "Primero elige un archivo.",
            TooLarge = "El archivo es demasiado grande (máximo 8 MB).",
            NotM3u = "Este archivo no es una lista M3U.",
            ReadFailed = "No se pudo leer el archivo.",
            Reading = "Leyendo el archivo…",
            FilterM3u = "Listas M3U",
            FilterAll = "Todos los archivos",
            Entries = new Dictionary<string, string> { ["one"] = "{0} entrada", ["other"] = "{0} entradas" },
            Added = new Dictionary<string, string> { ["one"] = "{0} añadida", ["other"] = "{0} añadidas" },
            Skipped = new Dictionary<string, string> { ["one"] = "{0} línea errónea omitida", ["other"] = "{0} líneas erróneas omitidas" },
            ExpiringCount = new Dictionary<string, string> { ["one"] = "{0} enlace temporal", ["other"] = "{0} enlaces temporales" },
            More = "+{0} más",
            Line = "Línea {0}",
            ReasonMissing = "Sin dirección",
            ReasonBad = "Dirección no válida",
            ReasonExpiring = "Enlace temporal: puede caducar",
        },
        ["fr"] = new()
        {
            KindFile = "Fichier M3U",
            FileLabel = "Fichier",
            PickFile = "Choisir un fichier…",
            NoFile = "Choisissez d'abord un fichier.",
            TooLarge = "Le fichier est trop volumineux (8 Mo maximum).",
            NotM3u = "Ce fichier n'est pas une liste M3U.",
            ReadFailed = "Impossible de lire le fichier.",
            Reading = "Lecture du fichier…",
            FilterM3u = "Listes M3U",
            FilterAll = "Tous les fichiers",
            Entries = new Dictionary<string, string> { ["one"] = "{0} entrée", ["other"] = "{0} entrées" },
            Added = new Dictionary<string, string> { ["one"] = "{0} ajoutée", ["other"] = "{0} ajoutées" },
            Skipped = new Dictionary<string, string> { ["one"] = "{0} ligne erronée ignorée", ["other"] = "{0} lignes erronées ignorées" },
            ExpiringCount = new Dictionary<string, string> { ["one"] = "{0} lien temporaire", ["other"] = "{0} liens temporaires" },
            More = "+{0} de plus",
            Line = "Ligne {0}",
            ReasonMissing = "Aucune adresse",
            ReasonBad = "Adresse non valide",
            ReasonExpiring = "Lien temporaire — peut expirer",
        },
        ["id"] = new()
        {
            KindFile = "File M3U",
            FileLabel = "File",
            PickFile = "Pilih file…",
            NoFile = "Pilih file terlebih dahulu.",
            TooLarge = "File terlalu besar (maksimal 8 MB).",
            NotM3u = "File ini bukan daftar M3U.",
            ReadFailed = "File tidak dapat dibaca.",
            Reading = "Membaca file…",
            FilterM3u = "Daftar M3U",
            FilterAll = "Semua file",
            Entries = new Dictionary<string, string> { ["other"] = "{0} entri" },
            Added = new Dictionary<string, string> { ["other"] = "{0} ditambahkan" },
            Skipped = new Dictionary<string, string> { ["other"] = "{0} baris rusak dilewati" },
            ExpiringCount = new Dictionary<string, string> { ["other"] = "{0} tautan sementara" },
            More = "+{0} lagi",
            Line = "Baris {0}",
            ReasonMissing = "Tidak ada alamat",
            ReasonBad = "Alamat tidak valid",
            ReasonExpiring = "Tautan sementara — bisa kedaluwarsa",
        },
        ["it"] = new()
        {
            KindFile = "File M3U",
            FileLabel = "File",
            PickFile = "Scegli file…",
            NoFile = "Scegli prima un file.",
            TooLarge = "Il file è troppo grande (massimo 8 MB).",
            NotM3u = "Questo file non è una lista M3U.",
            ReadFailed = "Impossibile leggere il file.",
            Reading = "Lettura del file…",
            FilterM3u = "Liste M3U",
            FilterAll = "Tutti i file",
            Entries = new Dictionary<string, string> { ["one"] = "{0} voce", ["other"] = "{0} voci" },
            Added = new Dictionary<string, string> { ["one"] = "{0} aggiunta", ["other"] = "{0} aggiunte" },
            Skipped = new Dictionary<string, string> { ["one"] = "{0} riga errata saltata", ["other"] = "{0} righe errate saltate" },
            ExpiringCount = new Dictionary<string, string> { ["one"] = "{0} link temporaneo", ["other"] = "{0} link temporanei" },
            More = "+{0} altre",
            Line = "Riga {0}",
            ReasonMissing = "Nessun indirizzo",
            ReasonBad = "Indirizzo non valido",
            ReasonExpiring = "Link temporaneo — potrebbe scadere",
        },
        ["pt"] = new()
        {
            KindFile = "Arquivo M3U",
            FileLabel = "Arquivo",
            PickFile = "Escolher arquivo…",
            NoFile = "Escolha um arquivo primeiro.",
            TooLarge = "O arquivo é grande demais (no máximo 8 MB).",
            NotM3u = "Este arquivo não é uma lista M3U.",
            ReadFailed = "Não foi possível ler o arquivo.",
            Reading = "Lendo o arquivo…",
            FilterM3u = "Listas M3U",
            FilterAll = "Todos os arquivos",
            Entries = new Dictionary<string, string> { ["one"] = "{0} entrada", ["other"] = "{0} entradas" },
            Added = new Dictionary<string, string> { ["one"] = "{0} adicionada", ["other"] = "{0} adicionadas" },
            Skipped = new Dictionary<string, string> { ["one"] = "{0} linha com erro ignorada", ["other"] = "{0} linhas com erro ignoradas" },
            ExpiringCount = new Dictionary<string, string> { ["one"] = "{0} link temporário", ["other"] = "{0} links temporários" },
            More = "+{0} mais",
            Line = "Linha {0}",
            ReasonMissing = "Sem endereço",
            ReasonBad = "Endereço inválido",
            ReasonExpiring = "Link temporário — pode expirar",
        },
        ["ru"] = new()
        {
            KindFile = "Файл M3U",
            FileLabel = "Файл",
            PickFile = "Выбрать файл…",
            NoFile = "Сначала выберите файл.",
            TooLarge = "Файл слишком большой (не более 8 МБ).",
            NotM3u = "Этот файл не является списком M3U.",
            ReadFailed = "Не удалось прочитать файл.",
            Reading = "Чтение файла…",
            FilterM3u = "Списки M3U",
            FilterAll = "Все файлы",
            Entries = new Dictionary<string, string>
            {
                ["one"] = "Записей: {0}", ["few"] = "Записей: {0}", ["many"] = "Записей: {0}", ["other"] = "Записей: {0}",
            },
            Added = new Dictionary<string, string>
            {
                ["one"] = "Добавлено: {0}", ["few"] = "Добавлено: {0}", ["many"] = "Добавлено: {0}", ["other"] = "Добавлено: {0}",
            },
            Skipped = new Dictionary<string, string>
            {
                ["one"] = "Пропущено ошибочных строк: {0}", ["few"] = "Пропущено ошибочных строк: {0}", ["many"] = "Пропущено ошибочных строк: {0}", ["other"] = "Пропущено ошибочных строк: {0}",
            },
            ExpiringCount = new Dictionary<string, string>
            {
                ["one"] = "Временных ссылок: {0}", ["few"] = "Временных ссылок: {0}", ["many"] = "Временных ссылок: {0}", ["other"] = "Временных ссылок: {0}",
            },
            More = "ещё {0}",
            Line = "Строка {0}",
            ReasonMissing = "Нет адреса",
            ReasonBad = "Недопустимый адрес",
            ReasonExpiring = "Временная ссылка — может истечь",
        },
    };
}
