/*
 * Parses a dice formula into a tree of FormulaComponent objects and rolls it. TryParse reads the
 * text into a flat list of operands and a list of operators. It then folds each * and / into the
 * term on its left, and chains the remaining + and - from left to right. BuildMany walks the tree
 * once per result and collects each die thrown into a fresh list, which CalculationResult turns
 * into text.
 */
using Spider.Shared.Dices.Components;

namespace Spider.Shared.Dices;

/// <summary>
/// A dice formula: dN and eN dice and whole numbers, joined by + - * /, with * and / first and left to
/// right otherwise.
/// </summary>
public sealed class Formula
{
    private const string Operators = "+-*/";

    private readonly FormulaComponent _root;

    private Formula(FormulaComponent root)
    {
        _root = root;
    }

    public static bool TryParse(string input, out Formula formula)
    {
        formula = null!;
        var operands = new List<FormulaComponent>();
        var operators = new List<char>();
        var position = 0;
        while (true)
        {
            SkipSpaces(input, ref position);
            if (!TryReadOperand(input, ref position, out var operand))
                return false;
            operands.Add(operand);
            SkipSpaces(input, ref position);
            if (position == input.Length)
                break;
            if (!Operators.Contains(input[position]))
                return false;
            operators.Add(input[position++]);
        }

        // * and / join their neighbours first; what is left is summed from left to right.
        var terms = new List<FormulaComponent> { operands[0] };
        var sums = new List<char>();
        // For 2 + d6 * 3 - 1 the operands are 2, d6, 3, 1 and the operators +, *, -. The terms
        // become 2, then 2 and d6, then 2 and d6*3 with sums +, then 2, d6*3 and 1 with sums + and
        // -, so the root is (2 + d6*3) - 1.
        for (var i = 0; i < operators.Count; i++)
        {
            if (operators[i] is '*' or '/')
            {
                terms[^1] = new Operation(operators[i], terms[^1], operands[i + 1]);
            }
            else
            {
                sums.Add(operators[i]);
                terms.Add(operands[i + 1]);
            }
        }
        var root = terms[0];
        for (var i = 0; i < sums.Count; i++)
            root = new Operation(sums[i], root, terms[i + 1]);

        formula = new Formula(root);
        return true;
    }

    /// <summary>
    /// Rolls the whole formula anew for each result.
    /// </summary>
    public IEnumerable<CalculationResult> BuildMany(int count)
    {
        for (var i = 0; i < count; i++)
        {
            var rolls = new List<DieRoll>();
            int? output = null;
            Exception? fault = null;
            try
            {
                output = _root.Calculate(rolls);
            }
            catch (Exception exception)
            {
                fault = exception;
            }
            yield return new CalculationResult(output, fault, rolls);
        }
    }

    private static void SkipSpaces(string input, ref int position)
    {
        while (position < input.Length && char.IsWhiteSpace(input[position]))
            position++;
    }

    private static bool TryReadOperand(string input, ref int position, out FormulaComponent operand)
    {
        operand = null!;
        var kind = position < input.Length ? input[position] : '\0';
        var start = kind is 'd' or 'e' ? position + 1 : position;
        var end = start;
        while (end < input.Length && char.IsAsciiDigit(input[end]))
            end++;
        // An empty run of digits fails here: a leading sign as in -3, a lone d, empty input or a
        // trailing operator. So does a number too large for int.
        if (!int.TryParse(input.AsSpan(start, end - start), out var number))
            return false;
        position = end;

        if (kind is 'd' or 'e')
        {
            // Fewer than two sides is refused; an e1 would otherwise throw again forever, since
            // every throw equals its sides.
            if (number < 2)
                return false;
            operand = kind == 'd' ? new Die(number) : new ExplosiveDie(number);
        }
        else
        {
            operand = new Number(number);
        }
        return true;
    }
}
