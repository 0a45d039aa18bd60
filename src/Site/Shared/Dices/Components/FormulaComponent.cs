namespace Spider.Shared.Dices.Components;

/// <summary>
/// A part of a formula, worked out anew on every roll; each die it rolls is added to the rolls.
/// </summary>
public abstract class FormulaComponent
{
    public abstract int Calculate(List<DieRoll> rolls);
}

/// <summary>
/// One die as it was rolled: its name (d6, e6) and each throw; an explosive die throws again on its
/// highest side.
/// </summary>
public sealed record DieRoll(string Name, IReadOnlyList<int> Throws)
{
    public int Total => Throws.Sum();
}

/// <summary>
/// A whole number, as it stands.
/// </summary>
public sealed class Number(int value) : FormulaComponent
{
    public override int Calculate(List<DieRoll> rolls) => value;
}

/// <summary>
/// dN: one die of N sides.
/// </summary>
public class Die(int sides) : FormulaComponent
{
    protected int Sides { get; } = sides;

    protected virtual string Name => $"d{Sides}";

    public override int Calculate(List<DieRoll> rolls)
    {
        var throws = Throw();
        rolls.Add(new DieRoll(Name, throws));
        return throws.Sum();
    }

    protected virtual List<int> Throw() => [Random.Shared.Next(1, Sides + 1)];
}

/// <summary>
/// eN: a die of N sides that is thrown again, and added, for as long as it shows N.
/// </summary>
public sealed class ExplosiveDie(int sides) : Die(sides)
{
    protected override string Name => $"e{Sides}";

    protected override List<int> Throw()
    {
        var throws = new List<int>();
        int value;
        do
        {
            value = Random.Shared.Next(1, Sides + 1);
            throws.Add(value);
        } while (value == Sides);
        return throws;
    }
}

/// <summary>
/// + - * / of two parts; a division by zero throws.
/// </summary>
public sealed class Operation(char symbol, FormulaComponent left, FormulaComponent right) : FormulaComponent
{
    public override int Calculate(List<DieRoll> rolls)
    {
        var a = left.Calculate(rolls);
        var b = right.Calculate(rolls);
        return symbol switch
        {
            '+' => a + b,
            '-' => a - b,
            '*' => a * b,
            _ => a / b,
        };
    }
}
