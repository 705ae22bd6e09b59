/*
 * Graph payload for a diagram: a list of nodes and a list of vertices, both null until set.
 */
using System.Collections.Generic;
using BraroLio.Portal.Model.Models;
using BraroLio.Portal.Model.Models.Graph;

namespace BraroLio.Portal.Model.Interface;

public class DiagramDto
{
    public List<Node> Nodes { get; set; }

    public List<Vertex> Vertex { get; set; }

}
