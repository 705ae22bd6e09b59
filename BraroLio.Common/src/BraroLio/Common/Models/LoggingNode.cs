/*
 * Holds a tree of log lines and renders it as text, one line per node, with children indented
 * below their parent.
 */
using System.Text;

namespace BraroLio.Common.Models;

public class LoggingNode
{
    public string Text { get; set; } = string.Empty;

    public List<LoggingNode> nodes { get; set; } = new();

    public LoggingNode()
    {
    }

    public LoggingNode(string text)
    {
        Text = text;
    }

    public LoggingNode AddNode(string text)
    {
        var nd = new LoggingNode { Text = text };
        nodes.Add(nd);
        return nd;
    }

    public string GetString(string space = "")
    {
        var sb = new StringBuilder();
        sb.AppendLine($"{space}{Text}");
        // Each level prepends one tab, so a child gets one tab and a grandchild two.
        space = "\t" + space;
        nodes.ForEach(nd => { sb.Append(nd.GetString(space)); });

        return sb.ToString();
    }
}
