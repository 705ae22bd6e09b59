/*
 * Builds the display tree from comparison nodes in five levels: region, area, TNI, MDP and meter
 * type. Each level sorts its input with TreeNodeModel.OrderBy using the selected option, wraps
 * each node, copies the path values handed down from the levels above plus the node's own
 * NodeValue, and recurses into the node's Children through the next level's method. The selected
 * order arrives as an int and is cast to OrderByOption at every level, so one value governs the
 * whole tree.
 */
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Models
{
    public class TreeNodeModelFactory
    {
        /// <summary>
        /// Wraps a single region without a root; the region itself is not sorted, only its
        /// descendants through the level methods.
        /// </summary>
        public TreeNodeModel CreateRegionTreeNode(ISettlementComparisonNode region, int selectedOrder)
        {
            return new TreeNodeModel
            {
                Data = region,
                Region = region.NodeValue,
                Children = CreateAreaTreeNodes(region.NodeValue, region.Children, selectedOrder)
            };
        }

        /// <summary>
        /// The returned root has no Data, so it shows empty text and success styling; its children
        /// are the sorted regions.
        /// </summary>
        public TreeNodeModel CreateRegionTreeNodes(List<ISettlementComparisonNode> regions, int selectedOrder)
        {
            var root = new TreeNodeModel();
            // An int that matches no OrderByOption member, such as 42, falls to the alphabetical
            // default in OrderBy.
            foreach (ISettlementComparisonNode item in TreeNodeModel.OrderBy(regions, (OrderByOption)selectedOrder))
            {
                TreeNodeModel treeNodeModel = new TreeNodeModel
                {
                    Data = item,
                    Region = item.NodeValue
                };
                treeNodeModel.Children = CreateAreaTreeNodes(item.NodeValue, item.Children, selectedOrder);
                root.Children.Add(treeNodeModel);
            }

            return root;
        }

        /// <summary>
        /// A null areas list makes the LINQ sort throw ArgumentNullException, while an empty one
        /// yields an empty set. Area wrappers leave Tni, Mdp and MeterType null.
        /// </summary>
        public HashSet<TreeNodeModel> CreateAreaTreeNodes(string region, List<ISettlementComparisonNode> areas, int selectedOrder)
        {
            HashSet<TreeNodeModel> hashSet = new HashSet<TreeNodeModel>();
            foreach (ISettlementComparisonNode item in TreeNodeModel.OrderBy(areas, (OrderByOption)selectedOrder))
            {
                TreeNodeModel treeNodeModel = new TreeNodeModel
                {
                    Data = item,
                    Region = region,
                    Area = item.NodeValue
                };
                treeNodeModel.Children = CreateTniTreeNodes(region, item.NodeValue, item.Children, selectedOrder);
                hashSet.Add(treeNodeModel);
            }

            return hashSet;
        }

        /// <summary>
        /// Copies the region and area received from above and stores each node's own value as Tni
        /// before descending to the MDP level.
        /// </summary>
        public HashSet<TreeNodeModel> CreateTniTreeNodes(string region, string area, List<ISettlementComparisonNode> tnis, int selectedOrder)
        {
            HashSet<TreeNodeModel> hashSet = new HashSet<TreeNodeModel>();
            foreach (ISettlementComparisonNode item in TreeNodeModel.OrderBy(tnis, (OrderByOption)selectedOrder))
            {
                TreeNodeModel treeNodeModel = new TreeNodeModel
                {
                    Data = item,
                    Region = region,
                    Area = area,
                    Tni = item.NodeValue
                };
                treeNodeModel.Children = CreateMdpTreeNodes(region, area, item.NodeValue, item.Children, selectedOrder);
                hashSet.Add(treeNodeModel);
            }

            return hashSet;
        }

        /// <summary>
        /// The same null and empty rules hold here; each MDP wrapper carries the full region, area
        /// and TNI path so a leaf can be located without walking back up the tree.
        /// </summary>
        public HashSet<TreeNodeModel> CreateMdpTreeNodes(string region, string area, string tni, List<ISettlementComparisonNode> mdps, int selectedOrder)
        {
            HashSet<TreeNodeModel> hashSet = new HashSet<TreeNodeModel>();
            foreach (ISettlementComparisonNode item in TreeNodeModel.OrderBy(mdps, (OrderByOption)selectedOrder))
            {
                TreeNodeModel treeNodeModel = new TreeNodeModel
                {
                    Data = item,
                    Region = region,
                    Area = area,
                    Tni = tni,
                    Mdp = item.NodeValue
                };
                treeNodeModel.Children = CreateMeterTypeTreeNodes(region, area, tni, item.NodeValue, item.Children, selectedOrder);
                hashSet.Add(treeNodeModel);
            }

            return hashSet;
        }

        /// <summary>
        /// Meter types are leaves: each node's own Children are never read, so every wrapper keeps
        /// the empty set from its initializer.
        /// </summary>
        public HashSet<TreeNodeModel> CreateMeterTypeTreeNodes(string region, string area, string tni, string mdp, List<ISettlementComparisonNode> meterTypes, int selectedOrder)
        {
            HashSet<TreeNodeModel> hashSet = new HashSet<TreeNodeModel>();
            foreach (ISettlementComparisonNode item in TreeNodeModel.OrderBy(meterTypes, (OrderByOption)selectedOrder))
            {
                TreeNodeModel treeNodeModel = new TreeNodeModel
                {
                    Data = item,
                    Region = region,
                    Area = area,
                    Tni = tni,
                    Mdp = mdp,
                    MeterType = item.NodeValue
                };
                hashSet.Add(treeNodeModel);
            }

            return hashSet;
        }
    }
}
