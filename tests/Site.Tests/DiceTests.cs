/*
 * Drives the DiceCalculator component through bunit and tests the Formula parser on its own. The
 * component tests type into the inputs, press buttons by their label, count one card per roll and
 * read the messages that ISnackbar has shown. The parser tests check operator order, explosive
 * dice, the natural output and text that must be rejected.
 */
using System.Text.RegularExpressions;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Spider.Pages.Interactive;
using Spider.Shared.Dices;

namespace Spider.Site.Tests;

public class DiceTests
{
    /// <summary>
    /// Single fails the test when no button contains the label, and also when more than one does.
    /// </summary>
    static void Press(IRenderedComponent<DiceCalculator> dice, string button) =>
        dice.FindAll("button").Single(b => b.TextContent.Contains(button)).Click();

    /// <summary>
    /// Messages from earlier presses in the same context are included.
    /// </summary>
    static IEnumerable<string> Messages(BunitContext ctx) =>
        ctx.Services.GetRequiredService<ISnackbar>().ShownSnackbars.Select(s => s.Message);

    [Fact]
    public async Task CalculateRollsACardPerDieAndClearEmptiesThem()
    {
        await using var ctx = new SiteContext();
        var dice = ctx.Render<DiceCalculator>();

        dice.FindAll("input")[0].Input("D20+5");
        // The second input holds how many rolls to make, so three rolls must give three cards.
        dice.FindAll("input")[1].Change("3");
        Press(dice, "Calculate");

        var cards = dice.FindAll(".mud-card");
        Assert.Equal(3, cards.Count);
        foreach (var card in cards)
        {
            // A d20 plus 5 lies in 6 to 25. A card whose Result is 18, for example, must also read
            // "d20: 13" followed by "Total: 18".
            var result = int.Parse(Regex.Match(card.TextContent, @"Result:\s*(\d+)").Groups[1].Value);
            Assert.InRange(result, 6, 25);
            Assert.Matches($@"d20: {result - 5}\s*Total: {result}", card.TextContent);
        }
        Assert.Contains("Calculation successful!", Messages(ctx));

        Press(dice, "Clear Results");
        Assert.Empty(dice.FindAll(".mud-card"));
        Assert.Equal("", dice.FindAll("input")[0].GetAttribute("value") ?? "");
    }

    [Theory]
    [InlineData("5/0", "Calculation failed: Attempted to divide by zero.")]
    [InlineData("d", "Calculation failed: Provided formula cannot be calculated.")]
    public async Task AFormulaThatFailsShowsItsError(string formula, string message)
    {
        await using var ctx = new SiteContext();
        var dice = ctx.Render<DiceCalculator>();

        dice.FindAll("input")[0].Input(formula);
        Press(dice, "Calculate");

        Assert.Contains(message, Messages(ctx));
        Assert.DoesNotContain("Calculation successful!", Messages(ctx));
    }
}

public class FormulaTests
{
    static int Roll(string text)
    {
        Assert.True(Formula.TryParse(text, out var formula));
        return formula.BuildMany(1).Single().Output!.Value;
    }

    [Fact]
    public void MultiplyAndDivideComeFirstThenLeftToRight()
    {
        // 7/2*2 is 3*2, with integer division worked left to right, whereas 7/(2*2) would give 1.
        // Likewise 10-4-5 is 1 and not 11.
        Assert.Equal(14, Roll("2+3*4"));
        Assert.Equal(14, Roll("20-6/3-4"));
        Assert.Equal(6, Roll("7/2*2"));
        Assert.Equal(1, Roll("10-4-5"));
    }

    [Fact]
    public void AnExplosiveDieAddsItsRerolls()
    {
        Assert.True(Formula.TryParse("e2", out var formula));
        var results = formula.BuildMany(200).ToList();

        // e2 rolls 2 and again until it rolls 1: every total is odd, and some totals have rerolls in them.
        Assert.All(results, r => Assert.Equal(1, r.Output!.Value % 2));
        // First throws if none of the 200 rolls exploded. A total of 5, for instance, must read "2
        // + 2 + 1 = 5": Output/2 counts the 2s, and the final 1 ends the chain.
        var exploded = results.First(r => r.Output > 1);
        Assert.Contains(string.Join(" + ", Enumerable.Repeat("2", exploded.Output!.Value / 2).Append("1")) + $" = {exploded.Output}", exploded.Description);
    }

    [Fact]
    public void TheFormulasD20GivesTheNaturalOutput()
    {
        // Times 1 keeps the output equal to the d20's roll, and over 1000 rolls both a 1 and a 20
        // are expected to appear.
        Assert.True(Formula.TryParse("d20*1", out var formula));
        var results = formula.BuildMany(1000).ToList();

        Assert.All(results, r => Assert.Equal(r.Output == 1 ? RollResult.Minimum : r.Output == 20 ? RollResult.Maximum : RollResult.Normal, r.NaturalOutput));
        Assert.Contains(results, r => r.NaturalOutput == RollResult.Minimum);
        Assert.Contains(results, r => r.NaturalOutput == RollResult.Maximum);

        Assert.True(Formula.TryParse("d6+e20+3", out formula));
        Assert.Null(formula.BuildMany(1).Single().NaturalOutput);
    }

    /// <summary>
    /// Covers blank text, an unknown symbol, a count before d, a leading or trailing operator, and
    /// one-sided dice, plain or explosive.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("   ")]
    [InlineData("d20+x")]
    [InlineData("2d6")]
    [InlineData("d20+")]
    [InlineData("*4")]
    [InlineData("d1")]
    [InlineData("e1+2")]
    public void WhatIsNotAFormulaDoesNotParse(string text)
    {
        Assert.False(Formula.TryParse(text, out _));
    }
}
