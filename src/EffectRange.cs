/// <summary>
/// Three ranges of effect, from a single block up to the whole district.
/// </summary>
public enum EffectRange {
    ThisBlock,
    Neighbourhood,
    District
}
