/*
 * Describes a graph made of typed nodes that carry string attributes. Each Vertex connects two
 * nodes and holds markers and a label.
 */
namespace BraroLio.Portal.Model.Models.Graph;
public class Graph
{
    public List<Node> Nodes { get; set; } = [];
    public List<Vertex> Vertices { get; set; } = [];
}
public class Node
{
    public int Id { get; set; }
    public Dictionary<string, string> Attributes { get; set; } = [];
    public string Type { get; set; } = string.Empty;
}
public class Vertex
{
    /// <summary>
    /// Points at a Node through the node's Id value rather than through an object reference.
    /// </summary>
    public int SourceNode { get; set; }
    public int TargetNode { get; set; }
    public string SourceMarker { get; set; } = string.Empty;
    public string TargetMarker { get; set; } = string.Empty;
    public string Label { get; set; } = string.Empty;
}
