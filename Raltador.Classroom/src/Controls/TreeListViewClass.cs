/*
 * Node for a tree list, holding a code, a name, a boolean Type flag and child nodes.
 */
using System.Collections.Generic;

namespace Raltador.Classroom.Controls
{
    /// <summary>
    /// 树形列表节点（章节、知识点）
    /// </summary>
    public class TreeListViewClass
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public bool Type { get; set; }
        public List<TreeListViewClass> Children { get; set; }
    }
}
