using Spider.Shared.Dices.Components;

namespace Spider.Shared.Dices;

/// <summary>
/// One roll of a whole formula: its total, or the fault met while it was worked out.
/// </summary>
public sealed class CalculationResult
{
    internal CalculationResult(int? output, Exception? exception, IReadOnlyList<DieRoll> rolls)
    {
        Output = output;
        Exception = exception;

        var d20 = rolls.FirstOrDefault(roll => roll.Name == "d20");
        NaturalOutput = d20 is null ? null
            : d20.Throws[0] == 1 ? RollResult.Minimum
            : d20.Throws[0] == 20 ? RollResult.Maximum
            : RollResult.Normal;

        var description = new System.Text.StringBuilder();
        foreach (var roll in rolls)
        {
            description.Append($"<b>{Encode(roll.Name)}</b>: {string.Join(" + ", roll.Throws)}");
            description.Append(roll.Throws.Count > 1 ? $" = {roll.Total}<br/>" : "<br/>");
        }
        description.Append(exception is null ? $"Total: <b>{output}</b>" : $"Error: {Encode(exception.Message)}");
        Description = description.ToString();
    }

    /// <summary>
    /// The total; null when the roll failed.
    /// </summary>
    public int? Output { get; }

    public Exception? Exception { get; }

    /// <summary>
    /// Null when the formula has no d20.
    /// </summary>
    public RollResult? NaturalOutput { get; }

    /// <summary>
    /// HTML: each die with what it rolled, then the total or the error.
    /// </summary>
    public string Description { get; }

    private static string Encode(string text) => System.Net.WebUtility.HtmlEncode(text);
}
