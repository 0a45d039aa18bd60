/*
 * Renders the dice page and runs the calculations behind it. The user types a formula into
 * DiceInput and picks a count into Rolls. OnCalculate parses the lowercased text with
 * Formula.TryParse, builds that many results with BuildMany and stores them in _result, which the
 * page draws as one card per entry. _result also decides whether the details and clear buttons are
 * enabled, _expanded opens every card's description at once, and _drawerOpen drives the side
 * guide. Outcomes are reported through the injected snackbar by Success, Failure and Warning,
 * while OnClear resets the input, the count and the results.
 */
using Markdig;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Spider.Shared.Dices;
using Spider.Shared.Dices.Components;
using System;
using System.Linq;

namespace Spider.Pages.Interactive;

/// <summary>
/// Interactive dice calculator inspired by Dungeons &amp; Dragons.
/// </summary>
[Route("/dice")]
public class DiceCalculator : ComponentBase
{
	/// <summary>
	/// Gets or sets the snackbar service to display results.
	/// </summary>
	[Inject] 
	private ISnackbar snackbar { get; set; }

    /// <summary>
    /// Gets or sets the input to perform arithmetic operations on.
    /// </summary>
    public string DiceInput { get; set; } = "";

    /// <summary>
    /// Gets or sets the amount of times to roll a formula.
    /// </summary>
    public int Rolls { get; set; } = 1;

    /// <summary>
    /// Gets a value indicating whether the detail element has been expanded or not.
    /// </summary>
    private bool _expanded;

    /// <summary>
    /// Gets the currently bound calculation. 0 length if none.
    /// </summary>
    private CalculationResult[] _result = Array.Empty<CalculationResult>();

    /// <summary>
    /// Gets a value indicating whether the helper menu has been opened or not.
    /// </summary>
    private bool _drawerOpen;

    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
		// Each integer passed to the builder is a fixed sequence number tied to its place in this
		// method. Blazor's diffing compares these numbers between renders, so they must stay
		// literal and ascending when the tree is edited, never computed at runtime.
		builder.OpenComponent<MudDrawer>(0);
		builder.AddComponentParameter(1, "Anchor", Anchor.Right);
		builder.AddComponentParameter(2, "ClipMode", DrawerClipMode.Always);
		// The drawer is anchored right and always clipped under the app bar; its background is
		// made transparent and a primary-coloured top border is drawn instead.
		builder.AddComponentParameter(3, "Class", "transparent-overwrite border-t-4 border-solid mud-border-primary");
		builder.AddComponentParameter(4, "Color", Color.Transparent);
		builder.AddComponentParameter(5, "Style", "max-height:80vh");
		// Open and OpenChanged form a two-way binding: when the drawer closes itself, OpenChanged
		// writes false back into _drawerOpen so the toolbar button label stays in step.
		builder.AddComponentParameter(6, "Open", _drawerOpen);
		builder.AddComponentParameter(7, "OpenChanged", EventCallback.Factory.Create<bool>(this, delegate (bool __value)
		{
			_drawerOpen = __value;
		}));
		// The drawer body is a fixed guide to the supported syntax. It reads no component state,
		// so it renders the same on every pass.
		builder.AddAttribute(8, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder2)
		{
			__builder2.OpenComponent<MudDrawerHeader>(9);
			__builder2.AddAttribute(10, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder3)
			{
				__builder3.OpenComponent<MudText>(11);
				__builder3.AddComponentParameter(12, "Typo", Typo.h5);
				__builder3.AddComponentParameter(13, "Class", "mt-1");
				__builder3.AddComponentParameter(14, "Color", Color.Primary);
				__builder3.AddAttribute(15, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder4)
				{
					__builder4.AddMarkupContent(16, "<b>DICE CALCULATOR</b>");
				});
				__builder3.CloseComponent();
			});
			__builder2.CloseComponent();
			__builder2.AddMarkupContent(17, "\r\n    ");
			__builder2.OpenComponent<MudContainer>(18);
			__builder2.AddComponentParameter(19, "Class", "pa-4");
			__builder2.AddAttribute(20, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder3)
			{
				__builder3.OpenComponent<MudText>(21);
				__builder3.AddAttribute(22, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder4)
				{
					__builder4.AddMarkupContent(23, "\r\n            This Dungeons & Dragons inspired dice-rolling processor has been made with special care to encompass all possible uses.\r\n            It supports the following features:\r\n        ");
				});
				__builder3.CloseComponent();
				__builder3.AddMarkupContent(24, "\r\n        ");
				// Each list item explains one feature of the formula syntax. The inline code
				// elements are plain markup, not bound values.
				__builder3.OpenComponent<MudList<string>>(25);
				__builder3.AddAttribute(26, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder4)
				{
					__builder4.OpenComponent<MudListItem<string>>(27);
					__builder4.AddAttribute(28, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder5)
					{
						__builder5.OpenComponent<MudText>(29);
						__builder5.AddAttribute(30, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder6)
						{
							__builder6.AddMarkupContent(31, "\r\n                    Unlimited dice (");
							__builder6.AddMarkupContent(32, "<code class=\"code-inline\">d...</code>). From\r\n                    ");
							__builder6.AddMarkupContent(33, "<code class=\"code-inline\">d2</code>,\r\n                    ");
							__builder6.AddMarkupContent(34, "<code class=\"code-inline\">d4</code>,\r\n                    ");
							__builder6.AddMarkupContent(35, "<code class=\"code-inline\">d6</code>,\r\n                    ");
							__builder6.AddMarkupContent(36, "<code class=\"code-inline\">d8</code>... and onward, to even\r\n                    ");
							__builder6.AddMarkupContent(37, "<code class=\"code-inline\">d1000</code>.\r\n                ");
						});
						__builder5.CloseComponent();
					});
					__builder4.CloseComponent();
					__builder4.AddMarkupContent(38, "\r\n            ");
					__builder4.OpenComponent<MudListItem<string>>(39);
					__builder4.AddAttribute(40, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder5)
					{
						__builder5.OpenComponent<MudText>(41);
						__builder5.AddAttribute(42, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder6)
						{
							__builder6.AddMarkupContent(43, "\r\n                    Explosive dice (");
							__builder6.AddMarkupContent(44, "<code class=\"code-inline\">e...</code>).\r\n                    Repeats dice rolls when the rolled value equates the max roll of the dice.\r\n                ");
						});
						__builder5.CloseComponent();
					});
					__builder4.CloseComponent();
					__builder4.AddMarkupContent(45, "\r\n            ");
					__builder4.OpenComponent<MudListItem<string>>(46);
					__builder4.AddAttribute(47, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder5)
					{
						__builder5.OpenComponent<MudText>(48);
						__builder5.AddAttribute(49, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder6)
						{
							__builder6.AddMarkupContent(50, "\r\n                    Static numeric (");
							__builder6.AddMarkupContent(51, "<code class=\"code-inline\">1...</code>)\r\n                    values with full pattern matching, to ensure result correctness.\r\n                ");
						});
						__builder5.CloseComponent();
					});
					__builder4.CloseComponent();
					__builder4.AddMarkupContent(52, "\r\n            ");
					__builder4.OpenComponent<MudListItem<string>>(53);
					__builder4.AddAttribute(54, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder5)
					{
						__builder5.OpenComponent<MudText>(55);
						__builder5.AddAttribute(56, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder6)
						{
							__builder6.AddMarkupContent(57, "\r\n                    Ability to add (+), subtract (-), multiply (*) and divide (/).\r\n                ");
						});
						__builder5.CloseComponent();
					});
					__builder4.CloseComponent();
				});
				__builder3.CloseComponent();
			});
			__builder2.CloseComponent();
		});
		builder.CloseComponent();
		builder.AddMarkupContent(58, "\r\n");
		// The main area holds a toolbar with two buttons, then a paper panel holding the inputs,
		// the action buttons and the result cards, in that order.
		builder.OpenComponent<MudContainer>(59);
		builder.AddComponentParameter(60, "MaxWidth", MaxWidth.Large);
		builder.AddComponentParameter(61, "Class", "mt-4");
		builder.AddAttribute(62, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder2)
		{
			__builder2.OpenComponent<MudToolBar>(63);
			__builder2.AddComponentParameter(64, "Dense", true);
			__builder2.AddAttribute(65, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder3)
			{
				// Opens an external invite page in a new browser tab through Target _blank; the
				// query string in Href is passed through as written.
				__builder3.OpenComponent<MudButton>(66);
				__builder3.AddComponentParameter(67, "Variant", Variant.Text);
				__builder3.AddComponentParameter(68, "Target", "_blank");
				__builder3.AddComponentParameter(69, "StartIcon", "<path d=\"M19,6.75A9.2017,9.2017,0,0,0,14.625,5l-.2135.4274a8.4519,8.4519,0,0,1,4.151,2.1976A12.87,12.87,0,0,0,12,5.875a12.87,12.87,0,0,0-6.5625,1.75,8.6339,8.6339,0,0,1,4.151-2.1976L9.375,5A9.1429,9.1429,0,0,0,5,6.75S2.76,9.9989,2.375,16.375A8.2659,8.2659,0,0,0,8.0625,19l.7175-.9555A8.7654,8.7654,0,0,1,5,15.5a11.032,11.032,0,0,0,7,2.1875A11.032,11.032,0,0,0,19,15.5a8.7609,8.7609,0,0,1-3.78,2.5445L15.9375,19a8.2659,8.2659,0,0,0,5.6875-2.625C21.24,9.9989,19,6.75,19,6.75ZM9.1562,14.625a1.6511,1.6511,0,0,1-1.5312-1.75,1.6511,1.6511,0,0,1,1.5312-1.75,1.6511,1.6511,0,0,1,1.5313,1.75A1.6511,1.6511,0,0,1,9.1562,14.625Zm5.6876,0a1.6511,1.6511,0,0,1-1.5313-1.75,1.6511,1.6511,0,0,1,1.5313-1.75,1.6511,1.6511,0,0,1,1.5312,1.75A1.6511,1.6511,0,0,1,14.8438,14.625Z\"/>");
				__builder3.AddComponentParameter(70, "Href", "https://discord.com/oauth2/authorize?client_id=YOUR_DISCORD_CLIENT_ID&permissions=274878221312&scope=bot+applications.commands");
				__builder3.AddAttribute(71, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder4)
				{
					__builder4.AddMarkupContent(72, "\r\n            Add me to your server!\r\n        ");
				});
				__builder3.CloseComponent();
				__builder3.AddMarkupContent(73, "\r\n        ");
				// The spacer fills the remaining toolbar width, which pushes the guide toggle to
				// the right edge.
				__builder3.OpenComponent<MudSpacer>(74);
				__builder3.CloseComponent();
				__builder3.AddMarkupContent(75, "\r\n        ");
				__builder3.OpenComponent<MudButton>(76);
				__builder3.AddComponentParameter(77, "Variant", Variant.Text);
				__builder3.AddComponentParameter(78, "Color", Color.Secondary);
				// Flips _drawerOpen directly. Because the callback is created with this component
				// as receiver, the component re-renders after the click, and the drawer and the
				// label below both read the new value.
				__builder3.AddComponentParameter(79, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _drawerOpen = !_drawerOpen));
				__builder3.AddComponentParameter(80, "EndIcon", "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M3,5v14h18V5H3z M7,7v2H5V7H7z M5,13v-2h2v2H5z M5,15h2v2H5V15z M19,17H9v-2h10V17z M19,13H9v-2h10V13z M19,9H9V7h10V9z\"/>");
				__builder3.AddAttribute(81, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder4)
				{
					__builder4.AddContent(82, (_drawerOpen ? "Close Guide" : "Open Guide"));
				});
				__builder3.CloseComponent();
			});
			__builder2.CloseComponent();
			__builder2.AddMarkupContent(83, "\r\n    ");
			__builder2.OpenComponent<MudPaper>(84);
			__builder2.AddComponentParameter(85, "Square", true);
			__builder2.AddComponentParameter(86, "Class", "pa-4");
			__builder2.AddAttribute(87, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder3)
			{
				// The input row wraps on narrow screens so the formula field and the count field
				// stack instead of overflowing.
				__builder3.OpenComponent<MudContainer>(88);
				__builder3.AddComponentParameter(89, "Class", "d-flex flex-wrap gap-4");
				__builder3.AddAttribute(90, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder4)
				{
					__builder4.OpenComponent<MudTextField<string>>(91);
					// Immediate makes the field raise ValueChanged on each keystroke instead of on
					// blur, so DiceInput, and with it the Calculate button's Disabled state,
					// updates while the user types.
					__builder4.AddComponentParameter(92, "Immediate", true);
					__builder4.AddComponentParameter(93, "Label", "Calculation Input");
					__builder4.AddComponentParameter(94, "Variant", Variant.Filled);
					__builder4.AddComponentParameter(95, "Placeholder", "Read the guide for best practices.");
					__builder4.AddComponentParameter(96, "Value", DiceInput);
					__builder4.AddComponentParameter(97, "ValueChanged", EventCallback.Factory.Create<string>(this, delegate (string __value)
					{
						DiceInput = __value;
					}));
					__builder4.CloseComponent();
					__builder4.AddMarkupContent(98, "\r\n            ");
					__builder4.OpenComponent<MudNumericField<int>>(99);
					__builder4.AddComponentParameter(100, "Label", "Number of Dice");
					__builder4.AddComponentParameter(101, "Variant", Variant.Filled);
					// Min and Max keep the value entered here between 1 and 100. The Rolls
					// property has no such check of its own, so code that sets Rolls directly is
					// not held to this range.
					__builder4.AddComponentParameter(102, "Min", 1);
					__builder4.AddComponentParameter(103, "Max", 100);
					__builder4.AddComponentParameter(104, "Value", Rolls);
					__builder4.AddComponentParameter(105, "ValueChanged", EventCallback.Factory.Create<int>(this, delegate (int __value)
					{
						Rolls = __value;
					}));
					__builder4.CloseComponent();
				});
				__builder3.CloseComponent();
				__builder3.AddMarkupContent(106, "\r\n        ");
				__builder3.OpenComponent<MudContainer>(107);
				__builder3.AddComponentParameter(108, "Class", "d-flex gap-4 flex-wrap mt-4");
				__builder3.AddComponentParameter(109, "Style", "justify-content:center");
				__builder3.AddAttribute(110, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder4)
				{
					__builder4.OpenComponent<MudButton>(111);
					__builder4.AddComponentParameter(112, "EndIcon", "<path d=\"M9,2H4A2,2 0 0,0 2,4V9A2,2 0 0,0 4,11H9A2,2 0 0,0 11,9V4A2,2 0 0,0 9,2M9,7H4V6H9V7M20,13H15A2,2 0 0,0 13,15V20A2,2 0 0,0 15,22H20A2,2 0 0,0 22,20V15A2,2 0 0,0 20,13M20,19H15V18H20V19M20,17H15V16H20V17M20,2H15A2,2 0 0,0 13,4V9A2,2 0 0,0 15,11H20A2,2 0 0,0 22,9V4A2,2 0 0,0 20,2M20,7H18V9H17V7H15V6H17V4H18V6H20V7M9,13H4A2,2 0 0,0 2,15V20A2,2 0 0,0 4,22H9A2,2 0 0,0 11,20V15A2,2 0 0,0 9,13M8.62,18.91L7.91,19.62L6.5,18.21L5.09,19.62L4.38,18.91L5.79,17.5L4.38,16.09L5.09,15.38L6.5,16.79L7.91,15.38L8.62,16.09L7.21,17.5L8.62,18.91Z\"/>");
					// OnCalculate takes no parameters. EventCallback.Factory accepts such a method
					// and drops the MouseEventArgs.
					__builder4.AddComponentParameter(113, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCalculate));
					__builder4.AddComponentParameter(114, "Variant", Variant.Text);
					__builder4.AddComponentParameter(115, "ButtonType", MudBlazor.ButtonType.Submit);
					__builder4.AddComponentParameter(116, "Color", Color.Secondary);
					// The button stays disabled while DiceInput is null or empty, so clicks only
					// reach OnCalculate with some text present. OnClear sets the input back to an
					// empty string, which disables the button again.
					__builder4.AddComponentParameter(117, "Disabled", string.IsNullOrEmpty(DiceInput));
					__builder4.AddAttribute(118, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder5)
					{
						__builder5.AddMarkupContent(119, "\r\n                Calculate\r\n            ");
					});
					__builder4.CloseComponent();
					__builder4.AddMarkupContent(120, "\r\n            ");
					__builder4.OpenComponent<MudButton>(121);
					__builder4.AddComponentParameter(122, "EndIcon", "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><g><rect height=\"2\" width=\"16\" x=\"4\" y=\"20\"/><rect height=\"2\" width=\"16\" x=\"4\" y=\"2\"/><polygon points=\"9.41,13.59 8,15 12,19 16,15 14.59,13.59 13,15.17 13,8.83 14.59,10.41 16,9 12,5 8,9 9.41,10.41 11,8.83 11,15.17\"/></g></g>");
					__builder4.AddComponentParameter(123, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDetails));
					__builder4.AddComponentParameter(124, "Variant", Variant.Text);
					__builder4.AddComponentParameter(125, "ButtonType", MudBlazor.ButtonType.Button);
					__builder4.AddComponentParameter(126, "Color", Color.Info);
					// Details and Clear both stay disabled until _result holds at least one entry.
					// They are disabled again after OnClear replaces it with an empty array.
					__builder4.AddComponentParameter(127, "Disabled", _result.Length == 0);
					__builder4.AddAttribute(128, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder5)
					{
						// The label follows _expanded, which OnDetails toggles on each click.
						__builder5.AddContent(129, (_expanded ? "Hide Details" : "Reveal Details"));
					});
					__builder4.CloseComponent();
					__builder4.AddMarkupContent(130, "\r\n            ");
					__builder4.OpenComponent<MudButton>(131);
					__builder4.AddComponentParameter(132, "EndIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5 13h14v-2H5v2zm-2 4h14v-2H3v2zM7 7v2h14V7H7z\"/>");
					__builder4.AddComponentParameter(133, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClear));
					__builder4.AddComponentParameter(134, "Variant", Variant.Text);
					__builder4.AddComponentParameter(135, "ButtonType", MudBlazor.ButtonType.Reset);
					__builder4.AddComponentParameter(136, "Color", Color.Primary);
					__builder4.AddComponentParameter(137, "Disabled", _result.Length == 0);
					__builder4.AddAttribute(138, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder5)
					{
						__builder5.AddMarkupContent(139, "\r\n                Clear Results\r\n            ");
					});
					__builder4.CloseComponent();
				});
				__builder3.CloseComponent();
				__builder3.AddMarkupContent(140, "\r\n        ");
				// The result cards use flex-grow-1 and a 15em minimum width. They share each row's
				// width evenly and wrap onto new rows when the row runs out of space.
				__builder3.OpenComponent<MudContainer>(141);
				__builder3.AddComponentParameter(142, "Class", "py-4 d-flex flex-grow-1 gap-4 flex-wrap");
				__builder3.AddAttribute(143, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder4)
				{
					// One card is drawn per entry of _result, and an empty array draws nothing.
					// The sequence numbers inside the loop repeat on every iteration, which Blazor
					// accepts for a loop body.
					for (int i = 0; i < _result.Length; i++)
					{
						(int, CalculationResult) arg = (i + 1, _result[i]);

						// arg is copied inside the loop body because the child fragments below run
						// only when the card renders, after this loop has finished. Capturing i
						// directly would make every card read its final value. Item1 is the
						// 1-based roll number, so a Rolls value of 3 gives cards titled Roll 1,
						// Roll 2 and Roll 3.
						__builder4.OpenComponent<MudCard>(144);
						__builder4.AddComponentParameter(145, "Outlined", true);
						__builder4.AddComponentParameter(146, "Class", "pa-2 flex-grow-1");
						__builder4.AddComponentParameter(147, "MinWidth", "15em");
						__builder4.AddComponentParameter(148, "Elevation", 1);
						__builder4.AddAttribute(149, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder5)
						{
							__builder5.OpenComponent<MudCardHeader>(150);
							__builder5.AddAttribute(151, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder6)
							{
								__builder6.OpenComponent<MudText>(152);
								__builder6.AddComponentParameter(153, "Typo", Typo.h6);
								__builder6.AddAttribute(154, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder7)
								{
									__builder7.AddMarkupContent(155, "\r\n                            Roll ");
									__builder7.AddContent(156, arg.Item1);
								});
								__builder6.CloseComponent();
							});
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(157, "\r\n                    ");
							__builder5.OpenComponent<MudDivider>(158);
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(159, "\r\n                    ");
							__builder5.OpenComponent<MudCardContent>(160);
							__builder5.AddAttribute(161, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder6)
							{
								// NaturalOutput is nullable. When it has no value, or holds
								// anything other than Minimum or Maximum, no headline is drawn and
								// the card starts with the result line.
								RollResult? naturalOutput = arg.Item2.NaturalOutput;

								if (naturalOutput.HasValue)
								{
									switch (naturalOutput.GetValueOrDefault())
									{
										// The headline text is a fixed string chosen only from the
										// enum value; nothing about the rolled dice is read here.
										case RollResult.Minimum:
											__builder6.OpenComponent<MudText>(162);
											__builder6.AddComponentParameter(163, "GutterBottom", true);
											__builder6.AddComponentParameter(164, "Typo", Typo.subtitle2);
											__builder6.AddAttribute(165, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder7)
											{
												__builder7.AddMarkupContent(166, "<b>Natural 1!</b>");
											});
											__builder6.CloseComponent();
											break;
										case RollResult.Maximum:
											__builder6.OpenComponent<MudText>(167);
											__builder6.AddComponentParameter(168, "GutterBottom", true);
											__builder6.AddComponentParameter(169, "Typo", Typo.subtitle2);
											__builder6.AddAttribute(170, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder7)
											{
												__builder7.AddMarkupContent(171, "<b>Natural 20!</b>");
											});
											__builder6.CloseComponent();
											break;
										default:
											break;
									}
								}
								__builder6.OpenComponent<MudText>(172);
								__builder6.AddComponentParameter(173, "GutterBottom", true);
								__builder6.AddAttribute(174, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder7)
								{
									__builder7.AddMarkupContent(175, "\r\n                            Result: ");
                                    // Output is added with AddContent, so it is rendered as
                                    // encoded text, unlike the Description below.
                                    __builder7.AddContent(176, arg.Item2.Output);
                                });
								__builder6.CloseComponent();
								__builder6.AddMarkupContent(177, "\r\n                        ");
								__builder6.OpenComponent<MudCollapse>(178);
								// Every card reads the same _expanded flag, so one click on Reveal
								// Details opens or closes all descriptions together.
								__builder6.AddComponentParameter(179, "Expanded", _expanded);
								__builder6.AddAttribute(180, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder7)
								{
									// Description is wrapped in a MarkupString and inserted as raw
									// HTML without encoding. It must therefore already be
									// markup.
									__builder7.AddContent(181, new MarkupString(arg.Item2.Description));
								});
								__builder6.CloseComponent();
							});
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(182, "\r\n                    ");
							__builder5.OpenComponent<MudCardActions>(183);
							__builder5.AddAttribute(184, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder6)
							{
								// The card's action area holds a single icon-only button drawn in
								// the secondary colour.
								__builder6.OpenComponent<MudButton>(185);
								__builder6.AddAttribute(186, "ChildContent", (RenderFragment)delegate (RenderTreeBuilder __builder7)
								{
									__builder7.OpenComponent<MudIcon>(187);
									__builder7.AddComponentParameter(188, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 1H4c-1.1 0-2 .9-2 2v14h2V3h12V1zm3 4H8c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h11c1.1 0 2-.9 2-2V7c0-1.1-.9-2-2-2zm0 16H8V7h11v14z\"/>");
									__builder7.AddComponentParameter(189, "Color", Color.Secondary);
									__builder7.CloseComponent();
								});
								__builder6.CloseComponent();
							});
							__builder5.CloseComponent();
						});
						__builder4.CloseComponent();
					}
				});
				__builder3.CloseComponent();
			});
			__builder2.CloseComponent();
		});
		builder.CloseComponent();
	}

	/// <summary>
	/// Triggered when the user clicks on the calculate button.
	/// </summary>
	public void OnCalculate()
	{
		// The input is lowercased first, so upper-case letters in a formula parse the same as
		// lower-case ones. When parsing fails, the else branch runs and _result keeps whatever the
		// previous calculation left in it.
		if (Formula.TryParse(DiceInput.ToLowerInvariant(), out Formula formula))
		{
			// BuildMany is asked for Rolls results, and they are materialised into an array so the
			// render loop can index them and read Length repeatedly without re-running the
			// calculation.
			_result = formula.BuildMany(Rolls).ToArray();
			// _result has already been replaced before this scan, so when any entry carries an
			// Exception, that set of results stays bound and is drawn on the next render. Only the
			// first exception's message is reported, and Success is skipped.
			foreach (CalculationResult result in _result)
			{
				if (result.Exception is not null)
				{
					Failure(result.Exception.Message);
					return;
				}
			}
			// StateHasChanged queues a re-render with the new cards; the success snackbar is added
			// after it.
			StateHasChanged();
			Success();
		}
		else
		{
			// A formula that fails to parse gets one fixed message; no detail from the parser is
			// passed on.
			Failure("Provided formula cannot be calculated.");
		}
	}

	/// <summary>
	/// Triggered when the user clears the results console.
	/// </summary>
	public void OnClear()
	{
		// The results are reset to an empty array rather than null, because the render tree reads
		// _result.Length without a null check. _expanded is left unchanged, so the next set of
		// results opens in whatever collapsed or expanded state was last chosen.
		_result = Array.Empty<CalculationResult>();
		DiceInput = "";
		Rolls = 1;
		StateHasChanged();
		// The clear is reported at warning severity through the same snackbar used for success and
		// failure.
		Warning("Results have been cleared.");
	}

	/// <summary>
	/// Triggered when the user clicks on the expand/minimize button.
	/// </summary>
	public void OnDetails() => _expanded = !_expanded;

	/// <summary>
	/// Triggered when a calculation is an absolute success.
	/// </summary>
	private void Success() => snackbar.Add("Calculation successful!", Severity.Success);

	/// <summary>
	/// Triggered when a calculation has ran into a problem.
	/// </summary>
	/// <param name="reason">Reason implied by exception or erroneous passing check.</param>
	private void Failure(string reason) => snackbar.Add($"Calculation failed: {reason}", Severity.Error);

	/// <summary>
	/// Triggered when any operation produces a warning.
	/// </summary>
	/// <param name="reason">Reason implied by operation in question.</param>
	private void Warning(string reason) => snackbar.Add($"{reason}", Severity.Warning);
}
