using Markdig.Syntax;

namespace Spider.Shared.Content;

/// <summary>
/// One post as BlogCache reads it from files/blogs/{id}.md; record 0 is the About page.
/// </summary>
public class BlogRecord
{
    public string? TimeSlot { get; set; }

    public string? Title { get; set; }

    public string? ImageUrl { get; set; }

    public string? Caption { get; set; }

    public MarkdownDocument? Preview { get; set; }

    public MarkdownDocument? Content { get; set; }

    /// <summary>
    /// Only public posts are listed on Home and Articles.
    /// </summary>
    public bool Public { get; set; }
}
