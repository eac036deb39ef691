// Stand-in for the workstation's QC value table: a titled table of two columns, whose rows come
// from a template file of <Item Name="..." DisplayName="..."/> elements and whose values are set
// by item name.
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace NovelQCGeneralControl
{
    public class NovelQCValueTablePanel : StackPanel
    {
        private readonly TextBlock m_title = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(4) };
        private readonly Grid m_table = new Grid();
        private readonly Dictionary<string, TextBlock> m_dicValues = new Dictionary<string, TextBlock>();

        public NovelQCValueTablePanel()
        {
            m_table.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            m_table.ColumnDefinitions.Add(new ColumnDefinition());
            Children.Add(m_title);
            Children.Add(m_table);
        }

        public string QCValueTableDisplayName
        {
            get { return m_title.Text; }
            set { m_title.Text = value; }
        }

        public void LoadTableDataTemplateFile(string strPath)
        {
            foreach (XElement item in XDocument.Parse(File.ReadAllText(strPath)).Root.Elements("Item"))
            {
                TextBlock name = new TextBlock { Text = (string)item.Attribute("DisplayName"), Margin = new Thickness(4, 2, 12, 2) };
                TextBlock value = new TextBlock { Margin = new Thickness(4, 2, 4, 2) };
                m_table.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetRow(name, m_table.RowDefinitions.Count - 1);
                Grid.SetRow(value, m_table.RowDefinitions.Count - 1);
                Grid.SetColumn(value, 1);
                m_table.Children.Add(name);
                m_table.Children.Add(value);
                m_dicValues[(string)item.Attribute("Name")] = value;
            }
        }

        /// <summary>
        /// Shows strValue in the row of strItem; an item that the template lacks is ignored.
        /// </summary>
        public void SetValueData(string strItem, string strValue)
        {
            TextBlock value;
            if (m_dicValues.TryGetValue(strItem, out value))
                value.Text = strValue;
        }
    }
}
