namespace Renteno.Storage;

/// <summary>
/// One right to know the current PIN, for everything inside a single settings trip.
///
/// It is not a flag set once and never taken back. The answer it gives depends on what is
/// on screen at that moment, so it asks the frame stack every time instead of trusting a
/// remembered flag.
///
/// It opens only with an earned entry, closes the moment the stack no longer holds that
/// page, and keeps nothing past that.
/// </summary>
public sealed class PinGrace
{
    /// <summary>Who came in through an earned surface; null when nobody has.</summary>
    private object _owner;

    /// <summary>That owner has proven the current PIN in this trip.</summary>
    private bool _remembered;

    /// <summary>Whether the current PIN can be taken as known right now.</summary>
    public bool Grants => _owner != null && _remembered;

    /// <summary>Opens the trip for <paramref name="owner"/>; a new owner starts without the PIN.</summary>
    public void Enter(object owner)
    {
        // Re-entering with the same owner keeps a PIN already proven; only a different owner
        // resets it, so a page that calls Enter on every show does not lose its grace.
        if (owner == _owner) return;

        // Owner and the remembered bit change together, so a new owner can never inherit the
        // previous owner's proof.
        _owner = owner;
        _remembered = false;
    }

    /// <summary>The owner has just proven the current PIN.</summary>
    public void Remember()
    {
        // Proof only counts inside an open trip; with no owner there is nothing for it to belong
        // to, and it is dropped.
        if (_owner != null) _remembered = true;
    }

    /// <summary>The PIN is no longer known, while the trip itself stays open.</summary>
    public void ForgetPin() => _remembered = false;

    /// <summary>Closes the grace once whoever entered the trip is no longer anywhere on <paramref name="pages"/>.</summary>
    public void StackChanged(IEnumerable<object> pages)
    {
        // Nothing to close when no trip is open, and the page list is not walked.
        if (_owner == null) return;

        // Comparison is by reference: the owner stays open while that exact page object is
        // anywhere in the stack, not just on top.
        foreach (var page in pages)
            if (page == _owner) return;

        // Both cleared, so a later Enter with the same object starts without the PIN.
        _owner = null;
        _remembered = false;
    }

    /// <summary>What to do with a question about the PIN, given what the grace holds right now.</summary>
    public PinGraceAnswer Answer(bool asksCurrentPin, bool thenNewPin)
    {
        // Only a question about the current PIN is waved through; a question for a new PIN alone
        // is always asked.
        if (Grants && asksCurrentPin) return thenNewPin ? PinGraceAnswer.SkipToNewPin : PinGraceAnswer.Granted;

        return PinGraceAnswer.Ask;
    }
}

/// <summary>
/// The one settings trip in progress, for the whole app.
///
/// Static because there is exactly one trip at a time and every place that opens settings
/// should reach the same door — the page is rebuilt on every visit, so a grace stored on it
/// would die the moment the user went back in.
/// </summary>
public static class EditorPinGrace
{
    /// <summary>
    /// One instance for the process lifetime; never replaced, so every caller shares its state.
    /// </summary>
    public static PinGrace Current { get; } = new();
}
