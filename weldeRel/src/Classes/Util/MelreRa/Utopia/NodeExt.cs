/*
 * Classifies a Node by converting its SystemType to int and comparing it with NodeEnum values, and
 * removes repeated node IDs from a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace weldeRel.Classes.Util.MelreRa.Utopia {

  public static class NodeExt {

    public static bool IsCabinet(this Node node) {
      return (Convert.ToInt32(node.SystemType) == (int)NodeEnum.Cabinet);
    }

    public static bool IsDrawer(this Node node) {
      return (Convert.ToInt32(node.SystemType) == (int)NodeEnum.Drawer);
    }

    public static bool IsFile(this Node node) {
      return (Convert.ToInt32(node.SystemType) == (int)NodeEnum.File); 
    }

    public static List<Node> GetDistinct(this List<Node> nodes) {
      List<Node> distinctNodes = new List<Node>();
      foreach (var node in nodes) {
        // This linear scan keeps the first node for each Id and preserves list order, so the cost
        // grows with the square of the count. For example, [A(Id 1), B(Id 2), C(Id 1)] gives [A,
        // B].
        var findNode = distinctNodes.FirstOrDefault(x => x.Id == node.Id);
        if (findNode == null) {
          distinctNodes.Add(node);
        }
      }
      return distinctNodes;
    } // GetDistinct

  } // class NodeExt

} // namespace
