/*
 * Keeps a list of custom tags in TagsCombox and stores it in CustomTags.xml under
 * Functions.subPath. The constructor loads the list. Adding or removing a tag changes the combo
 * box items, writes the whole list to the file, then reloads it, so the box always matches the
 * file. If the file is missing, ReadTags first creates it with one default tag.
 */
using Panuon.UI.Silver;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace PelsaRio
{
    /// <summary>
    /// Settings.xaml 的交互逻辑
    /// </summary>
    public partial class Settings : WindowX
    {
        public Settings()
        {
            InitializeComponent();
            // TagsCombox is set up by InitializeComponent, so it must run before this fills the
            // box.
            ReadTags();
        }
        private void AddTags(object sender, System.Windows.RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Tags.Text))
                return;
            // There is no duplicate check, so entering text that is already listed adds a second
            // entry.
            TagsCombox.Items.Add(Tags.Text);
            Notice.Show($"添加了标签 <{Tags.Text}>", "完成", 2, MessageBoxIcon.Success);
            SaveTags();
            // Reloading clears the selection, so the first item is selected again below.
            ReadTags();
            if (!TagsCombox.Items.IsEmpty)
            {
                TagsCombox.SelectedIndex = 0;
            }
        }
        public void SaveTags()
        {
            // An empty list is written too, so removing the last tag is not undone by ReadTags.
            XmlTextWriter writer = new XmlTextWriter(Functions.subPath + "/CustomTags.xml", Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();

            writer.WriteStartElement("CustomTags");
            foreach (var tags in TagsCombox.Items)
            {
                // Each item becomes one Tags element, which ReadTags reads back by that element
                // name.
                writer.WriteElementString("Tags", tags.ToString());
            }
            writer.WriteEndElement();
            writer.Close();
        }
        public void ReadTags()
        {
            if (!File.Exists(Functions.subPath + "/CustomTags.xml"))
            {
                XmlTextWriter writer = new XmlTextWriter(Functions.subPath + "/CustomTags.xml", Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("CustomTags");
                writer.WriteElementString("Tags", "模型名称");
                writer.WriteEndElement();
                writer.Close();
            }
            List<string> tempList = new List<string>();
            XmlDocument xmldocument = new XmlDocument();
            xmldocument.Load(Functions.subPath + "/CustomTags.xml");
            // This matches Tags elements at any depth, in document order, which keeps the saved
            // order.
            XmlNodeList nodelist = xmldocument.GetElementsByTagName("Tags");
            foreach (XmlNode node in nodelist)
            {
                tempList.Add(node.InnerText);
            }
            TagsCombox.Items.Clear();
            foreach (string tags in tempList)
            {
                TagsCombox.Items.Add(tags);
            }
        }
        private void RemoveTag_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (TagsCombox.SelectedItem != null)
            {
                Notice.Show($"删除了标签 <{TagsCombox.SelectedItem}>", "完成", 2, MessageBoxIcon.Success);
                TagsCombox.Items.Remove(TagsCombox.SelectedItem);
                SaveTags();
                // Saving and reloading keep the file and the box in step after the removal.
                ReadTags();
            }

        }
    }
}
