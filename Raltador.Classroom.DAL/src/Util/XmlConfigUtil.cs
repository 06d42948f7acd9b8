/*
 * Reads a text value from an XML file, loading the file anew on every Read.
 */
using System.Xml;

namespace Raltador.Classroom.DAL.Util
{
    /// <summary>
    /// XML 配置文件读取
    /// </summary>
    public class XmlConfigUtil
    {
        private readonly string _file;

        public XmlConfigUtil(string file)
        {
            _file = file;
        }

        /// <summary>
        /// 按根节点下的元素名路径读取节点文本
        /// </summary>
        public string Read(params string[] path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(_file);
            XmlNode node = doc.DocumentElement;
            foreach (string name in path)
                node = node.SelectSingleNode(name);
            return node.InnerText;
        }
    }
}
