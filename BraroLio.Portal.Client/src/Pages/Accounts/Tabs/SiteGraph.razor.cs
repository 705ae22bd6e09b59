/*
 * Turns a site's graph data into an interactive diagram. Each incoming node becomes a typed
 * diagram node, and each incoming vertex becomes a link. The diagram and its widget registrations
 * are created once at initialization. The nodes are added the first time parameters arrive with a
 * non-empty node list. Every placed node is also stored in a shared lookup keyed by "node_" plus
 * an id, which AddVertices then uses to connect endpoints.
 */
using Blazor.Diagrams;
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;
using Blazor.Diagrams.Core.PathGenerators;
using Blazor.Diagrams.Core.Routers;
using Blazor.Diagrams.Options;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Common;
using BraroLio.Portal.Client.Pages.Accounts.Site;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.Graph;

namespace BraroLio.Portal.Client.Pages.Accounts.Tabs
{
    [Authorize]
    public partial class SiteGraph : ComponentBase
    {
        /// <summary>
        /// Input graph: nodes are sorted by their Type string against SiteNodeType names, and
        /// vertices refer to node ids.
        /// </summary>
        [Parameter]
        public DiagramDto SiteDiagramDto { get; set; } = new DiagramDto();
        private List<BraroLio.Portal.Model.Models.Graph.Node> _infoNodes;
        private BraroLio.Portal.Model.Models.Graph.Node _connectionDetailsNode;
        private BraroLio.Portal.Model.Models.Graph.Node _siteTypeNode;
        private BraroLio.Portal.Model.Models.Graph.Node _embeddedNetworkNode;
        private List<BraroLio.Portal.Model.Models.Graph.Node> _meterNodes;
        private List<BraroLio.Portal.Model.Models.Graph.Vertex> _vertices;
        /// <summary>
        /// Maps "node_{id}" to the diagram node placed for it. Being non-empty marks the diagram as
        /// already built, so it must be filled before AddVertices runs.
        /// </summary>
        private Dictionary<string, NodeModel> _nodes = new();
        private BlazorDiagram Diagram { get; set; }

        protected override void OnInitialized()
        {
            var options = new BlazorDiagramOptions
            {
                AllowMultiSelection = true
            };

            // Lets users zoom the diagram, while links use the straight normal router with smooth
            // curved paths.
            options.Zoom.Enabled = true;
            options.Links.DefaultRouter = new NormalRouter();
            options.Links.DefaultPathGenerator = new SmoothPathGenerator(125);

            Diagram = new BlazorDiagram(options);
            // Each registration pairs a node model type with the widget that renders it, so the
            // Add methods below must create only these registered types.
            Diagram.RegisterComponent<SiteInfoNode, SiteInfoNodeWidget>();
            Diagram.RegisterComponent<SiteConnectionNode, SiteConnectionNodeWidget>();
            Diagram.RegisterComponent<SiteTypeNode, SiteTypeNodeWidget>();
            Diagram.RegisterComponent<SiteMeterNode, SiteMeterNodeWidget>();
            Diagram.RegisterComponent<SiteEmbeddedNetworkNode, SiteEmbeddedNetworkWidget>();
        }

        protected override Task OnParametersSetAsync()
        {
            // A null or empty node list leaves the diagram untouched. Later parameter updates go
            // through here too.
            if ((SiteDiagramDto.Nodes?.Count ?? 0) > 0)
            {
                _infoNodes = SiteDiagramDto.Nodes.FindAll(item => item.Type == SiteNodeType.SiteInformation.ToString()).ToList();
                _connectionDetailsNode = SiteDiagramDto.Nodes.FirstOrDefault(item => item.Type == SiteNodeType.ConnectionDetails.ToString());
                _siteTypeNode = SiteDiagramDto.Nodes.FirstOrDefault(item => item.Type == SiteNodeType.HouseInformation.ToString());
                _meterNodes = SiteDiagramDto.Nodes.FindAll(item => item.Type == SiteNodeType.Meter.ToString()).ToList();
                _embeddedNetworkNode = SiteDiagramDto.Nodes.FirstOrDefault(item => item.Type == SiteNodeType.EmbeddedNetwork.ToString());
                _vertices = SiteDiagramDto.Vertex;

                // Builds only once. A later DTO with different nodes is partitioned into the
                // fields but not drawn, because _nodes is already populated.
                if (_nodes.Count == 0)
                {
                    AddInfoNodes(_infoNodes);
                    // Every top-row node after the info nodes is offset by the info-node count.
                    // With zero info nodes, the connection node starts at x = 50.
                    AddConnectionNode(_connectionDetailsNode, _infoNodes!.Count());
                    AddSiteTypeNode(_siteTypeNode, _infoNodes!.Count());
                    AddEmbeddedNetworkNode(_embeddedNetworkNode, _infoNodes!.Count());
                    AddMeterNodes(_meterNodes, _infoNodes!.Count());
                    AddVertices(_vertices);
                }
            }

            return base.OnParametersSetAsync();
        }

        private void AddInfoNodes(List<BraroLio.Portal.Model.Models.Graph.Node> nodes)
        {
            if (nodes != null && nodes.Count > 0)
            {
                // Info nodes form one row at y = 50, spaced 190 apart: x = 50, 240, 430 and so on.
                var startPositionX = 50;
                foreach (var item in nodes!)
                {
                    var siteInfoNode = Diagram!.Nodes.Add(new SiteInfoNode(new Point(startPositionX, 50), item.Attributes["Role"], item.Attributes["Party"], item.Attributes["FileName"], item.Attributes["FileName"], item.Attributes["faults"], item.Attributes["ParticipantName"], item.Attributes["Website"]));
                    startPositionX = startPositionX + 190;
                    string nodeId = "node_" + item.Id.ToString();
                    // Dictionary.Add throws if two nodes share an id, which includes any clash
                    // with the embedded network's fixed key.
                    _nodes.Add(nodeId, siteInfoNode);
                };
            }
        }
        private void AddConnectionNode(BraroLio.Portal.Model.Models.Graph.Node node, int infoNodesCount)
        {
            if (node != null)
            {
                // Sits right after the info row. For example, 2 info nodes give x = 50 + 190 × 2 =
                // 430.
                var siteConnectionNode = Diagram!.Nodes.Add(new SiteConnectionNode(new Point(50 + (190 * infoNodesCount), 50), node.Attributes["DLF"], node.Attributes["DLFvalue"], node.Attributes["TNI"], node.Attributes["TransmissionValue"], node.Attributes["Active"]));
                string nodeId = "node_" + node.Id.ToString();
                _nodes.Add(nodeId, siteConnectionNode);
            }
        }
        private void AddSiteTypeNode(BraroLio.Portal.Model.Models.Graph.Node node, int infoNodesCount)
        {
            if (node != null)
            {
                // One slot past the connection node. With 2 info nodes this gives x = 620, whether
                // or not a connection node was added.
                var siteTypeNode = Diagram!.Nodes.Add(new SiteTypeNode(new Point(50 + (190 * (infoNodesCount + 1)), 50), node.Attributes["HouseType"], node.Attributes["MeterType"], node.Attributes["AvgDailyLoad"]));
                string nodeId = "node_" + node.Id.ToString();
                _nodes.Add(nodeId, siteTypeNode);
            }
        }
        private void AddEmbeddedNetworkNode(BraroLio.Portal.Model.Models.Graph.Node node, int infoNodesCount)
        {
            // Skipped when the identifier is empty, so no node and no key is created, and any
            // vertex to it is dropped.
            if (node != null && !string.IsNullOrEmpty(node.Attributes["EmbeddedNetworkIdentifier"]))
            {
                var siteEmbeddedNetworkNode = Diagram!.Nodes.Add(new SiteEmbeddedNetworkNode(new Point(50 + (190 * (infoNodesCount + 2)), 50), node.Attributes["EmbeddedNetworkIdentifier"]));
                // Keyed as "node_0" instead of by node.Id, so vertices must use 0 to reach this
                // node.
                string nodeId = "node_" + 0.ToString();
                _nodes.Add(nodeId, siteEmbeddedNetworkNode);
            }
        }
        private void AddMeterNodes(List<BraroLio.Portal.Model.Models.Graph.Node> nodes, int infoNodesCount)
        {
            if (nodes != null && nodes.Count > 0)
            {
                var yPosition = 350;
                foreach (var item in nodes!)
                {
                    // Meters stack in one column starting at y = 350 and stepping down 110 each,
                    // so three meters sit at y = 350, 460 and 570. The x spacing is 150, not 190,
                    // so with 2 info nodes x = 500.
                    var meterNode = Diagram!.Nodes.Add(new SiteMeterNode(new Point(50 + (150 * (infoNodesCount + 1)), yPosition), item.Attributes["NetworkTariffCode"], item.Attributes["Suffix"], item.Attributes["Active"], item.Attributes["SerialNumber"], item.Attributes["RegisterId"], item.Attributes["ControlledLoad"], item.Attributes["InstallationTypeCode"], item.Attributes["Tou"], item.Attributes["UnitsOfMeasure"], item.Attributes["AvgDailyLoad"], item.Attributes["NetworkAdditionalInformation"]));
                    yPosition = yPosition + 110;
                    string nodeId = "node_" + item.Id.ToString();
                    _nodes.Add(nodeId, meterNode);
                };
            }
        }
        private void AddVertices(List<BraroLio.Portal.Model.Models.Graph.Vertex> vertices)
        {
            if (vertices != null && vertices.Count > 0)
            {
                foreach (var item in vertices!)
                {
                    // A link is added only when both endpoints were placed. Vertices naming a
                    // missing or skipped node are silently ignored.
                    if (_nodes.ContainsKey("node_" + item.SourceNode.ToString()))
                    {
                        if (_nodes.ContainsKey("node_" + item.TargetNode.ToString()))
                        {
                            Diagram!.Links.Add(new LinkModel(_nodes["node_" + item.SourceNode.ToString()], _nodes["node_" + item.TargetNode.ToString()]));
                        }
                    }
                }
            }
        }
    }
}
