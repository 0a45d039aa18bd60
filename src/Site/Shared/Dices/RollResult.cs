namespace Spider.Shared.Dices;

/// <summary>
/// What the formula's d20 showed: a natural 1, a natural 20, or anything between.
/// </summary>
public enum RollResult
{
    Minimum,
    Maximum,
    Normal
}
