/*
 * Reads settings from Settings.xml beside the assembly: GetKey("MW/General", "RemotingPort")
 * gives the text of <MW><General><RemotingPort>, or null when there is no such element.
 */
using System.IO;
using System.Xml;

namespace LPI.Common.Configuration
{
    public class Configurator
    {
        private XmlDocument m_settings = new XmlDocument();

        public Configurator()
        {
            m_settings.Load(Path.Combine(Path.GetDirectoryName(typeof(Configurator).Assembly.Location), "Settings.xml"));
        }

        public string GetKey(string section, string key)
        {
            XmlNode node = m_settings.SelectSingleNode(section + "/" + key);
            return node == null ? null : node.InnerText;
        }
    }
}
