/// <summary>
/// Renders a tree of report nodes as text: a Document2 holds an optional header, lines and
/// sections; each Section holds lines and two lists of Blocks; and each Block holds a source Line
/// and further lines. Every type renders itself through Resolve(tag, prefix), which formats one
/// entry from a decoded format string and puts the prefix in front when it is not null.
/// Document2.Serialize starts the walk and passes its own entry as the prefix of every child entry.
/// Section passes its own prefixed entry down to its blocks, so nested output lines carry their
/// ancestors' entries in front.
/// </summary>
internal class Node : IValueResolver {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string title;
    public int Index {
        get => this.index;
        set => this.index = value;
    }
    public string Title {
        get => title;
        set => title = value;
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int index = -1;
    public Node() {
    }
    public Node(int index, string title) {
        this.Index = index;
        this.Title = title;
    }
    /// <summary>
    /// Formats the tag, Index and Title into one entry; only a null prefix is skipped, and any
    /// other prefix string is placed in front.
    /// </summary>
    public string Resolve(string tag, string prefix = null) {
        string result = string.Format(ResourceTextDecoder.DecodeText("", 61551), (object)tag, (object)this.Index, (object)this.Title);
        bool hasPrefix = (object)prefix != null;
        if (hasPrefix) result = prefix + result;
        return result;
    }
}
internal class Line : IValueResolver {
    public int Order {
        get => this.order;
        set => this.order = value;
    }
    public System.Collections.Generic.List<string> Words {
        get => words;
        set => words = value;
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int order = -1;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<string> words = new System.Collections.Generic.List<string>();
    public Line() {
    }
    public Line(int order) {
        this.Order = order;
    }
    public string Resolve(string tag, string prefix = null) {
        // Trailing '|' characters are trimmed from the joined text, whether they came from the
        // separator or from the last word.
        string joined = string.Join(ResourceTextDecoder.DecodeText("", 62593), (System.Collections.Generic.IEnumerable<string>)this.Words);
        string result = string.Format(ResourceTextDecoder.DecodeText("", 59434), (object)tag, (object)this.Order, (object)joined.TrimEnd(new char[]{'|'}));
        bool hasPrefix = (object)prefix != null;
        if (hasPrefix) result = prefix + result;
        return result;
    }
}
internal class Document2 : Node {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Node header;
    public Node Header {
        get => this.header;
        set => this.header = value;
    }
    public System.Collections.Generic.List<Line> Lines {
        get => this.lines;
        set => this.lines = value;
    }
    public System.Collections.Generic.List<Section> Sections {
        get => this.sections;
        set => this.sections = value;
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<Line> lines = new System.Collections.Generic.List<Line>();
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<Section> sections = new System.Collections.Generic.List<Section>();
    public Document2() {
    }
    public Document2(int index, string title) : base(index, title) {
    }
    public string Serialize() {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        string documentLine = this.Resolve(ResourceTextDecoder.DecodeText("", 61219), null);
        builder.AppendLine(documentLine);
        // The header is written only when it exists, has an Index of 0 or more and has a non-empty
        // Title; a header left at the default Index of -1 is skipped even if it has a title.
        bool hasHeader = this.Header != null && this.Header.Index > -1 && !string.IsNullOrEmpty(this.Header.Title);
        if (hasHeader) builder.AppendLine(string.Concat(documentLine, this.Header?.Resolve(ResourceTextDecoder.DecodeText("", 58772), null)));
        foreach (Line line in this.Lines) {
            builder.AppendLine(string.Concat(documentLine, line.Resolve(ResourceTextDecoder.DecodeText("", 62894), null)));
        }
        // Append is used here because Section.Resolve already ends each line it builds with a line
        // break.
        foreach (Section section in this.Sections) {
            builder.Append(section.Resolve(ResourceTextDecoder.DecodeText("", 62404), documentLine));
        }
        return builder.ToString();
    }
}
internal class Section : Node, IValueResolver {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int depth;
    public int Depth {
        get => this.depth;
        set => this.depth = value;
    }
    public System.Collections.Generic.List<Line> Lines {
        get => this.lines;
        set => this.lines = value;
    }
    /// <summary>
    /// These list properties hide Node's int Index and string Title, so code typed as Section sees
    /// the block lists, while base.Resolve still reads the Node values set by the constructor.
    /// </summary>
    public System.Collections.Generic.List<Block> Index {
        get => this.indexBlocks;
        set => this.indexBlocks = value;
    }
    public System.Collections.Generic.List<Block> Title {
        get => this.titleBlocks;
        set => this.titleBlocks = value;
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<Line> lines = new System.Collections.Generic.List<Line>();
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<Block> indexBlocks = new System.Collections.Generic.List<Block>();
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<Block> titleBlocks = new System.Collections.Generic.List<Block>();
    public Section() {
    }
    public Section(int index, string title) : base(index, title) {
    }
    /// <summary>
    /// Because the class lists IValueResolver again, interface calls reach this method, but a
    /// reference typed as Node still calls Node.Resolve.
    /// </summary>
    public string Resolve(string tag, string prefix = null) {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        string sectionLine = base.Resolve(ResourceTextDecoder.DecodeText("", 61062), null);
        bool hasPrefix = (object)prefix != null;
        if (hasPrefix) sectionLine = string.Concat(prefix, sectionLine);
        builder.AppendLine(sectionLine);
        // A second line carries the Depth value, formatted with a decoded format string and
        // prefixed with the section entry.
        builder.AppendLine(string.Concat(sectionLine, string.Format(ResourceTextDecoder.DecodeText("", 60708), (object)this.Depth)));
        foreach (Line line in this.Lines) {
            builder.AppendLine(string.Concat(sectionLine, line.Resolve(ResourceTextDecoder.DecodeText("", 62102), null)));
        }
        // Blocks receive the prefixed section entry as their prefix, so their output inherits both
        // the document and section entries; index blocks are written before title blocks.
        foreach (Block block in this.Index) {
            builder.Append(block.Resolve(ResourceTextDecoder.DecodeText("", 60972), sectionLine));
        }
        foreach (Block block in this.Title) {
            builder.Append(block.Resolve(ResourceTextDecoder.DecodeText("", 61289), sectionLine));
        }
        return builder.ToString();
    }
}
internal class Block : Node, IValueResolver {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Line source;
    public Line Source {
        get => this.source;
        set => this.source = value;
    }
    public System.Collections.Generic.List<Line> Lines {
        get => this.lines;
        set => this.lines = value;
    }
    public string Resolve(string tag, string prefix = null) {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        // Source must be set before Resolve is called, because its Order is also used in every
        // FormatLine call; the source entry uses the caller's tag unchanged.
        string sourceLine = this.Source.Resolve(tag, null);
        bool hasPrefix = (object)prefix != null;
        if (hasPrefix) sourceLine = string.Concat(prefix, sourceLine);
        builder.AppendLine(sourceLine);
        foreach (Line line in this.Lines) {
            // The child tag comes from the block tag through two decoded text replacements; it
            // does not depend on the line, so it is the same on every pass.
            string lineTag = tag.Replace(ResourceTextDecoder.DecodeText("", 57386), ResourceTextDecoder.DecodeText("", 62119)).Replace(ResourceTextDecoder.DecodeText("", 61512), ResourceTextDecoder.DecodeText("", 58413));
            string text = this.FormatLine(lineTag, line);
            if ((object)prefix != null) text = string.Concat(prefix, text);
            builder.AppendLine(text);
        }
        return builder.ToString();
    }
    private string FormatLine(string tag, Line line) {
        string joined = string.Join(ResourceTextDecoder.DecodeText("", 63042), (System.Collections.Generic.IEnumerable<string>)line.Words);
        // Each child entry holds the derived tag, the line's own Order and the Source line's
        // Order, which ties it back to the block's source; trailing '|' characters are trimmed as
        // in Line.Resolve.
        string result = string.Format(ResourceTextDecoder.DecodeText("", 58289), new object[]{tag, (object)line.Order, (object)this.Source.Order, joined.TrimEnd(new char[]{'|'})});
        return result;
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<Line> lines = new System.Collections.Generic.List<Line>();
    public Block() {
    }
}
