/*
 * Keeps two libraries of entries as folders under a Data directory beside the executable:
 * templates under Notes and LoRa entries under LoRa, each folder holding a Note.xml and preview
 * PNGs, and for LoRa entries, attachments in Files. Selecting an item in either list reads its
 * Note.xml into the editor controls. Saving turns the title into a folder name, rewrites Note.xml
 * and copies any pictures or attachments picked since the last selection or reset. The path fields
 * are the state shared by the pickers, the selection handlers, the reset handlers and the saves.
 * Custom tag names live in CustomTags.xml and fill the tag box and four head boxes. WindowX_Loaded
 * must run first, because every path is built from the Functions.subPath it sets.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Panuon.UI.Silver;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Media;

namespace PelsaRio
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : WindowX
    {
        /// <summary>
        /// Only builds the controls; the data folders, the lists and the tags are set up later in
        /// WindowX_Loaded.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Static, so every window shares it. WindowX_Loaded binds Ctrl+S to it, and
        /// MyCommandExecuted decides which save runs.
        /// </summary>
        public static RoutedCommand MyCommand = new RoutedCommand();
        //choose pic
        public string picpath1;
        /// <summary>
        /// picpath1 and picpath2 hold the source files last picked for the two template previews.
        /// They stay null until a picker sets them, and Create and TemplateList_SelectionChanged
        /// clear them again. Save copies only the non-null ones, as 1.png and 2.png.
        /// </summary>
        public string picpath2;
        /// <summary>
        /// LoPicPath1 to LoPicPath3 work the same way for the three LoRa previews, which LoSave
        /// copies as 1.png, 2.png and 3.png.
        /// </summary>
        public string LoPicPath1;
        public string LoPicPath2;
        public string LoPicPath3;
        /// <summary>
        /// Source of the file picked in Lo_InEMB; LoSave copies it into Files as EMB plus its own
        /// extension.
        /// </summary>
        public string EMBPath;
        /// <summary>
        /// Source of the file picked in Lo_InLoRa; LoSave copies it into Files as LoRa plus its
        /// extension, e.g. x.safetensors becomes Files/LoRa.safetensors.
        /// </summary>
        public string LoRaPath;
        /// <summary>
        /// Pic1's initial picture, captured in WindowX_Loaded and used for every preview that has
        /// no stored PNG.
        /// </summary>
        public ImageSource DefaultImage;
        /// <summary>
        /// Runs the start-up steps in order; the data root is set first because every later step
        /// builds its paths from Functions.subPath.
        /// </summary>
        private void WindowX_Loaded(object sender, RoutedEventArgs e)
        {
            //初始化判断
            Functions.subPath = System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"/Data/";
            // If any of the five folders is missing, all five are created. CreateDirectory leaves
            // existing folders alone, so only the missing ones appear, and the first-run message
            // shows whenever any was missing.
            if (!Directory.Exists(Functions.subPath) || !Directory.Exists(Functions.subPath + "/Notes/") || !Directory.Exists(Functions.subPath + "/Gallery/") || !Directory.Exists(Functions.subPath + "/LoRa/")|| !Directory.Exists(Functions.subPath + "/EMB(Ti)/"))
            {
                Directory.CreateDirectory(Functions.subPath);
                Directory.CreateDirectory(Functions.subPath + "/Notes/");
                Directory.CreateDirectory(Functions.subPath + "/Gallery/");
                Directory.CreateDirectory(Functions.subPath + "/EMB(Ti)/");
                Directory.CreateDirectory(Functions.subPath + "/LoRa/");
                Functions.Message("初始化完成", "首次运行", "s", this);
            }

            // Fills both lists from the subfolder names under Notes and LoRa.
            RefreshTemplateList();
            RefreshLoList();

            // Taken here, before the user can pick a file or select a template that replaces
            // Pic1's picture.
            DefaultImage = Pic1.Source;
            // ReadTags also rebuilds the four head boxes. Selecting index 0 afterwards shows the
            // first tag in the tag box when any tags exist.
            ReadTags();
            if (!TagsCombox.Items.IsEmpty)
            {
                TagsCombox.SelectedIndex = 0;
            }
            // Binds Ctrl+S to MyCommand so the shortcut reaches MyCommandExecuted.
            MyCommand.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control));
        }

        /// <summary>
        /// Routes Ctrl+S to the save for the tab in view: Tab1 saves a template, Tab2 saves a LoRa
        /// entry, and any other tab does nothing.
        /// </summary>
        private void MyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Tab1.IsSelected)
            {
                Save();
            }
            else if (Tab2.IsSelected)
            {
                LoSave();
            }
        }

        /// <summary>
        /// Shows the chosen picture at once but only records its path. Save copies the file into
        /// the template folder later, so the source file must still exist when the user saves.
        /// </summary>
        private void Pic1_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "图片文件(*.png)|*.png*";
            if (fileDialog.ShowDialog() == true)
            {
                Pic1.Source = new BitmapImage(new Uri(fileDialog.FileName));
                picpath1 = fileDialog.FileName;
            }
        }

        /// <summary>
        /// Same as Pic1_MouseDown for the second preview, which Save copies as 2.png.
        /// </summary>
        private void Pic2_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "图片文件(*.png)|*.png*";
            if (fileDialog.ShowDialog() == true)
            {
                Pic2.Source = new BitmapImage(new Uri(fileDialog.FileName));
                picpath2 = fileDialog.FileName;
            }
        }
        //refresh template list
        #region
        //刷新模板列表
        //模板列表刷新
        public void RefreshTemplateList()
        {
            // With an empty search box every folder under Notes is listed; otherwise only names
            // containing the search text are listed. If Notes is missing, the list is left as it
            // was instead of being cleared.
            if (String.IsNullOrEmpty(Search.Text))
            {
                if (Directory.Exists(Functions.subPath + "/Notes/"))
                {
                    TemplateList.Items.Clear();

                    // Each direct subfolder becomes one item named after the folder, whether or
                    // not it holds a Note.xml.
                    string[] directories = Directory.GetDirectories(Functions.subPath + "/Notes/", "*", SearchOption.TopDirectoryOnly);

                    foreach (string directory in directories)
                    {
                        TemplateList.Items.Add(Path.GetFileName(directory));
                    }

                }
                else
                {

                }
            }
            else
            {
                if (Directory.Exists(Functions.subPath + "/Notes/"))
                {
                    TemplateList.Items.Clear();

                    string[] directories = Directory.GetDirectories(Functions.subPath + "/Notes/", "*", SearchOption.TopDirectoryOnly);

                    foreach (string directory in directories)
                    {
                        // Contains is ordinal and case-sensitive. With search text sky, folders
                        // named sky and blue sky 2 are kept, and a folder named Sky is dropped.
                        if (Path.GetFileName(directory).Contains(Search.Text))
                            TemplateList.Items.Add(Path.GetFileName(directory));

                    }

                }
                else
                {

                }
            }

        }

        #endregion
        //save button
        #region
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Same save that Ctrl+S runs on the first tab.
            Save();

        }
        /// <summary>
        /// Writes the editor contents to Notes/&lt;title&gt;/Note.xml and copies pending preview
        /// pictures beside it. Both branches write the same layout: a Template root with a Title
        /// attribute, Prompt, NevPrompt and Desc, then CustomTags holding Head_1 to Head_4 and
        /// Body_1 to Body_4. TemplateList_SelectionChanged reads these element names back, so both
        /// sides must change together.
        /// </summary>
        public void Save()
        {
            //保存难点在于 类似XML一样，数据的保存要清晰而规律
            string symbol = @"[\\/*:?""<>|]";
            // Strips each of the characters \ / * : ? " < > | from the title, e.g. a/b:c? becomes
            // abc. The result serves as both the folder name and the Title attribute.
            string title = Regex.Replace(this.title.Text, symbol, "");
            // A title left empty, or made only of spaces and dots, would name the Notes folder
            // itself, so nothing is written.
            if (title.Trim(' ', '.') == "")
            {
                Functions.Message("请先填写模板标题。", "保存失败", "w", this);
                return;
            }
            // An existing folder with this name is an existing template. The user must confirm
            // before its Note.xml and pictures are replaced, and answering No leaves the folder
            // untouched.
            if (Directory.Exists(Functions.subPath + "/Notes//" + title + "/"))
            {
                MessageBoxResult messageBoxResult = MessageBoxX.Show("模板 <" + title + "> 已存在，是否覆盖参数?", "覆盖数据", this, MessageBoxButton.YesNo);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    // Recreates the Files folder if it was removed from the existing template;
                    // CreateDirectory does nothing when it is already there.
                    Directory.CreateDirectory(Functions.subPath + "/Notes//" + title + "/Files/");
                    // The writer creates the file anew, so the old Note.xml is replaced in full,
                    // not merged.
                    XmlTextWriter xmlWriter = new XmlTextWriter(Functions.subPath + "/Notes//" + title + @"//Note.xml", System.Text.Encoding.UTF8);
                    xmlWriter.Formatting = Formatting.Indented;
                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteStartElement("Template");
                    xmlWriter.WriteAttributeString("Title", title);

                    xmlWriter.WriteElementString("Prompt", Functions.RichtxtboxOutput(prompt));
                    xmlWriter.WriteElementString("NevPrompt", Functions.RichtxtboxOutput(nevprompt));
                    xmlWriter.WriteElementString("Desc", Functions.RichtxtboxOutput(desc));

                    xmlWriter.WriteStartElement("CustomTags");
                    // A head box with no selected item is stored as the text NULL, which loading
                    // turns back into an empty head.
                    xmlWriter.WriteElementString("Head_1", cus1_head.SelectedItem != null ? cus1_head.SelectedValue.ToString() : "NULL");
                    xmlWriter.WriteElementString("Body_1", Functions.RichtxtboxOutput(cus1_text));
                    xmlWriter.WriteElementString("Head_2", cus2_head.SelectedItem != null ? cus2_head.SelectedValue.ToString() : "NULL");
                    xmlWriter.WriteElementString("Body_2", Functions.RichtxtboxOutput(cus2_text));
                    xmlWriter.WriteElementString("Head_3", cus3_head.SelectedItem != null ? cus3_head.SelectedValue.ToString() : "NULL");
                    xmlWriter.WriteElementString("Body_3", Functions.RichtxtboxOutput(cus3_text));
                    xmlWriter.WriteElementString("Head_4", cus4_head.SelectedItem != null ? cus4_head.SelectedValue.ToString() : "NULL");
                    xmlWriter.WriteElementString("Body_4", Functions.RichtxtboxOutput(cus4_text));
                    xmlWriter.WriteEndElement();

                    // Close flushes the XML to disk. Picture copying starts only after this, so a
                    // failed copy leaves a complete Note.xml behind.
                    xmlWriter.Close();

                    try
                    {
                        // Only pictures picked since the last selection or reset are copied. A
                        // null path keeps whatever 1.png or 2.png the folder already has.
                        // Overwrite is true here because those files may already exist.
                        if (picpath1 != null)
                        {
                            System.IO.File.Copy(picpath1, Functions.subPath + "/Notes//" + title + @"//1.png", true);
                        }
                        if (picpath2 != null)
                        {
                            System.IO.File.Copy(picpath2, Functions.subPath + "/Notes//" + title + @"//2.png", true);
                        }
                    }
                    catch
                    {
                        // If the first copy throws, the second one in the block is skipped. The
                        // note is already written, and the success notice still follows.
                        Functions.Message("请在保存完成之前保留预览图片的原文件。", "复制预览图失败", "e",this);
                    }
                    Notice.Show("保存成功", "完成", 2, MessageBoxIcon.Success);
                }
                else
                {

                }
            }
            else
            {
                // New template: the folder and its Files subfolder are created first so the writer
                // and the copies have a target.
                Directory.CreateDirectory(Functions.subPath + "/Notes//" + title + "/");
                Directory.CreateDirectory(Functions.subPath + "/Notes//" + title + "/Files/");
                XmlTextWriter xmlWriter = new XmlTextWriter(Functions.subPath + "/Notes//" + title + @"//Note.xml", System.Text.Encoding.UTF8);
                xmlWriter.Formatting = Formatting.Indented;
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("Template");
                xmlWriter.WriteAttributeString("Title", title);

                xmlWriter.WriteElementString("Prompt", Functions.RichtxtboxOutput(prompt));
                xmlWriter.WriteElementString("NevPrompt", Functions.RichtxtboxOutput(nevprompt));
                xmlWriter.WriteElementString("Desc", Functions.RichtxtboxOutput(desc));

                xmlWriter.WriteStartElement("CustomTags");
                xmlWriter.WriteElementString("Head_1", cus1_head.SelectedItem != null ? cus1_head.SelectedValue.ToString() : "NULL");
                xmlWriter.WriteElementString("Body_1", Functions.RichtxtboxOutput(cus1_text));
                xmlWriter.WriteElementString("Head_2", cus2_head.SelectedItem != null ? cus2_head.SelectedValue.ToString() : "NULL");
                xmlWriter.WriteElementString("Body_2", Functions.RichtxtboxOutput(cus2_text));
                xmlWriter.WriteElementString("Head_3", cus3_head.SelectedItem != null ? cus3_head.SelectedValue.ToString() : "NULL");
                xmlWriter.WriteElementString("Body_3", Functions.RichtxtboxOutput(cus3_text));
                xmlWriter.WriteElementString("Head_4", cus4_head.SelectedItem != null ? cus4_head.SelectedValue.ToString() : "NULL");
                xmlWriter.WriteElementString("Body_4", Functions.RichtxtboxOutput(cus4_text));
                xmlWriter.WriteEndElement();


                xmlWriter.Close();

                try
                {
                    if (picpath1 != null)
                    {
                        // No overwrite flag is passed here, because this folder did not exist a
                        // moment ago.
                        System.IO.File.Copy(picpath1, Functions.subPath + "/Notes//" + title + @"//1.png");
                    }
                    if (picpath2 != null)
                    {
                        System.IO.File.Copy(picpath2, Functions.subPath + "/Notes//" + title + @"//2.png");
                    }
                }
                catch
                {
                    Functions.Message("请在保存完成之前保留预览图片的原文件。", "复制预览图失败", "e", this);
                }
                Notice.Show("保存成功", "完成", 2, MessageBoxIcon.Success);
            }
            // The list refreshes after every path past the title check, including when the user
            // answers No.
            RefreshTemplateList();
        }

        #endregion
        //delete button
        # region
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Without a selection, the formatted name would be empty and the delete path would
            // reduce to the Notes folder itself; this check prevents that.
            if (TemplateList.SelectedItems.Count == 0)
            {
                Functions.Message("请先在左侧选中一个模板。", "删除失败", "w", this);
            }
            else
            {
                MessageBoxResult messageBoxResult = MessageBoxX.Show(string.Format("<{0}> ", TemplateList.SelectedValue), "确认删除模板", this, MessageBoxButton.YesNo);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    // Deletes the template folder recursively, including Note.xml, the pictures
                    // and Files, then refreshes the list so the removed name disappears.
                    Directory.Delete(Functions.subPath + "/Notes/" + string.Format("/{0}/", TemplateList.SelectedValue), true);
                    RefreshTemplateList();
                    Notice.Show("删除成功", "完成", 2, MessageBoxIcon.Success);
                }
            }
        }

        #endregion
        //create new one
        #region
        private void Create(object sender, RoutedEventArgs e)
        {
            // Resets the editor to a blank template: both previews return to DefaultImage and
            // every text field is emptied.
            Pic1.Source = DefaultImage;
            Pic2.Source = DefaultImage;
            // UnselectAll below raises no SelectionChanged when nothing is selected, so the
            // pending pictures are cleared here too.
            picpath1 = null;
            picpath2 = null;

            // Placeholder title; saving without changing it creates a template with exactly this
            // name.
            title.Text = "这是一个未命名的新模板···";
            Functions.RichtxtboxInput("", prompt);
            Functions.RichtxtboxInput("", nevprompt);
            Functions.RichtxtboxInput("", desc);
            Functions.RichtxtboxInput("", cus1_text);
            Functions.RichtxtboxInput("", cus2_text);
            Functions.RichtxtboxInput("", cus3_text);
            Functions.RichtxtboxInput("", cus4_text);

            cus1_head.Text = "";
            cus2_head.Text = "";
            cus3_head.Text = "";
            cus4_head.Text = "";
            // If a template was selected, unselecting it runs TemplateList_SelectionChanged with
            // no selected item, which loads nothing and keeps the blank fields.
            TemplateList.UnselectAll();

        }
        #endregion
        /// <summary>
        /// Shutdown ends the whole application, not just this window.
        /// </summary>
        private void WindowX_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Refilters on every change; the list is rebuilt from the disk each time.
        /// </summary>
        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            RefreshTemplateList();
        }


        //custom tags
        private void AddTags(object sender, RoutedEventArgs e)
        {
            // An empty entry is ignored. The new tag is appended, the whole list is written to
            // CustomTags.xml, and ReadTags reloads it so the four head boxes gain the tag too.
            // There is no duplicate check, so the same text can be added twice.
            if (String.IsNullOrEmpty(Tags.Text)) return;
            TagsCombox.Items.Add(Tags.Text);
            SaveTags();
            ReadTags();
            if (!TagsCombox.Items.IsEmpty)
            {
                TagsCombox.SelectedIndex = 0;
            }

        }
        /// <summary>
        /// An empty list is written too, so removing the only remaining tag is not undone by the
        /// following ReadTags.
        /// </summary>
        public void SaveTags()
        {
            XmlTextWriter xmlWriter = new XmlTextWriter(Functions.subPath + @"/CustomTags.xml", System.Text.Encoding.UTF8);
            xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("CustomTags");
            foreach (var value in TagsCombox.Items)
            {
                xmlWriter.WriteElementString("Tags", value.ToString());
            }
            xmlWriter.WriteEndElement();
            xmlWriter.Close();


        }
        /// <summary>
        /// Fills the tag box and the four head boxes from CustomTags.xml. A missing file is first
        /// created with one default tag, so the first run shows that single tag. The lists come
        /// only from the file, so AddTags and RemoveTag_Click must call SaveTags before this or
        /// their change is lost.
        /// </summary>
        public void ReadTags()
        {

            if (!File.Exists(Functions.subPath + "/CustomTags.xml"))
            {
                XmlTextWriter xmlWriter = new XmlTextWriter(Functions.subPath + @"/CustomTags.xml", System.Text.Encoding.UTF8);
                xmlWriter.Formatting = Formatting.Indented;
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("CustomTags");
                xmlWriter.WriteElementString("Tags", "模型名称");
                xmlWriter.WriteEndElement();
                xmlWriter.Close();
            }

            List<string> value = new List<string>();

            XmlDocument doc = new XmlDocument();
            doc.Load(Functions.subPath + @"/CustomTags.xml");
            // Every Tags element in the document counts, taken in document order.
            XmlNodeList nodelist = doc.GetElementsByTagName("Tags");
            foreach (XmlNode node in nodelist)
            {
                value.Add(node.InnerText);

            }

            // Clearing Items drops each head box's selection, so the texts are saved here and
            // written back after the rebuild.
            string _cus1_head = cus1_head.Text;
            string _cus2_head = cus2_head.Text;
            string _cus3_head = cus3_head.Text;
            string _cus4_head = cus4_head.Text;

            // All five boxes are cleared and refilled from the same list, so after this call they
            // all offer the same tags.
            TagsCombox.Items.Clear();
            cus1_head.Items.Clear();
            cus2_head.Items.Clear();
            cus3_head.Items.Clear();
            cus4_head.Items.Clear();

            foreach (string str in value)
            {
                TagsCombox.Items.Add(str);
                cus1_head.Items.Add(str);
                cus2_head.Items.Add(str);
                cus3_head.Items.Add(str);
                cus4_head.Items.Add(str);

            }
            cus1_head.Text = _cus1_head;
            cus2_head.Text = _cus2_head;
            cus3_head.Text = _cus3_head;
            cus4_head.Text = _cus4_head;
        }


        /// <summary>
        /// Removes only the selected tag; with nothing selected, nothing happens. The save and
        /// reload also drop the tag from the head boxes, but a head box that was showing it keeps
        /// its text.
        /// </summary>
        private void RemoveTag_Click(object sender, RoutedEventArgs e)
        {
            if (TagsCombox.SelectedItem != null)
            {
                TagsCombox.Items.Remove(TagsCombox.SelectedItem);
                SaveTags();
                ReadTags();
            }
        }
        /// <summary>
        /// Opens the settings window modally, then rereads CustomTags.xml once it closes so the tag
        /// lists match the file.
        /// </summary>
        private void Settings(object sender, RoutedEventArgs e)
        {
            Settings settings = new Settings();
            settings.Owner = this;
            settings.ShowDialog();
            ReadTags();
        }

        /// <summary>
        /// Opens the selected template's folder through the shell. With nothing selected, the name
        /// formats as empty and the Notes folder itself opens. Any failure to start is ignored.
        /// </summary>
        private void OpenFolder(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(Functions.subPath + string.Format(@"/Notes/{0}", TemplateList.SelectedValue));
            }
            catch
            {

            }
        }


        /// <summary>
        /// Loads the selected template into the editor. The pending picture paths are cleared
        /// first, so a save after switching copies no picture picked for a different template.
        /// Clearing and refilling the list also raises this event, and the checks below skip
        /// loading when nothing is selected.
        /// </summary>
        private void TemplateList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            picpath1 = null;
            picpath2 = null;
            if (TemplateList.Items.Count != 0)
            {
                if (TemplateList.SelectedItem != null)
                {
                    title.Text = TemplateList.SelectedValue.ToString();

                    XmlDocument doc = new XmlDocument();
                    // Expects Note.xml to contain Prompt, NevPrompt and Desc elements; a missing
                    // one yields a null node and an exception.
                    doc.Load(Functions.subPath + string.Format(@"/Notes/{0}/Note.xml", TemplateList.SelectedValue));


                    XmlNodeList nodelist = doc.GetElementsByTagName("Prompt");
                    Functions.RichtxtboxInput(nodelist[0].InnerText, prompt);
                    nodelist = doc.GetElementsByTagName("NevPrompt");
                    Functions.RichtxtboxInput(nodelist[0].InnerText, nevprompt);
                    nodelist = doc.GetElementsByTagName("Desc");
                    Functions.RichtxtboxInput(nodelist[0].InnerText, desc);

                    nodelist = doc.GetElementsByTagName("Head_1");
                    // A Note.xml without Head_1 is treated as having no custom tags, and the else
                    // branch empties all four heads and bodies. When Head_1 is present, Head_2 to
                    // Head_4 and Body_1 to Body_4 are expected too.
                    if (nodelist[0] != null)
                    {
                        // NULL is the marker Save writes for an unselected head.
                        if (nodelist[0].InnerText == "NULL")
                        {
                            cus1_head.Text = "";
                        }
                        else
                        {
                            cus1_head.Text = nodelist[0].InnerText;
                        }
                        nodelist = doc.GetElementsByTagName("Head_2");
                        if (nodelist[0].InnerText == "NULL")
                        {
                            cus2_head.Text = "";
                        }
                        else
                        {
                            cus2_head.Text = nodelist[0].InnerText;
                        }
                        nodelist = doc.GetElementsByTagName("Head_3");
                        if (nodelist[0].InnerText == "NULL")
                        {
                            cus3_head.Text = "";
                        }
                        else
                        {
                            cus3_head.Text = nodelist[0].InnerText;
                        }
                        nodelist = doc.GetElementsByTagName("Head_4");
                        if (nodelist[0].InnerText == "NULL")
                        {
                            cus4_head.Text = "";
                        }
                        else
                        {
                            cus4_head.Text = nodelist[0].InnerText;
                        }
                        nodelist = doc.GetElementsByTagName("Body_1");
                        Functions.RichtxtboxInput(nodelist[0].InnerText, cus1_text);
                        nodelist = doc.GetElementsByTagName("Body_2");
                        Functions.RichtxtboxInput(nodelist[0].InnerText, cus2_text);
                        nodelist = doc.GetElementsByTagName("Body_3");
                        Functions.RichtxtboxInput(nodelist[0].InnerText, cus3_text);
                        nodelist = doc.GetElementsByTagName("Body_4");
                        Functions.RichtxtboxInput(nodelist[0].InnerText, cus4_text);
                    }
                    else
                    {
                        cus1_head.Text = "";
                        cus2_head.Text = "";
                        cus3_head.Text = "";
                        cus4_head.Text = "";
                        Functions.RichtxtboxInput("", cus1_text);
                        Functions.RichtxtboxInput("", cus2_text);
                        Functions.RichtxtboxInput("", cus3_text);
                        Functions.RichtxtboxInput("", cus4_text);
                    }

                    // Each preview falls back to DefaultImage when its PNG is absent, so a picture
                    // from the previously shown template never lingers.
                    if (File.Exists(Functions.subPath + string.Format(@"/Notes/{0}/1.png", TemplateList.SelectedValue)))
                    {
                        Pic1.Source = Functions.GetBitmapImage(Functions.subPath + string.Format(@"/Notes/{0}/1.png", TemplateList.SelectedValue));
                    }
                    else
                    {
                        Pic1.Source = DefaultImage;
                    }
                    if (File.Exists(Functions.subPath + string.Format(@"/Notes/{0}/2.png", TemplateList.SelectedValue)))
                    {
                        Pic2.Source = Functions.GetBitmapImage(Functions.subPath + string.Format(@"/Notes/{0}/2.png", TemplateList.SelectedValue));
                    }
                    else
                    {
                        Pic2.Source = DefaultImage;
                    }
                }
            }
        }


        /// <summary>
        /// 
        /// Lora
        /// 
        /// </summary>
        private void Lo_Pic1_Change(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same picker as for the templates; LoSave copies this one as 1.png into the LoRa
            // entry folder.
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "图片文件(*.png)|*.png*";
            if (fileDialog.ShowDialog() == true)
            {
                Lo_Pic1.Source = new BitmapImage(new Uri(fileDialog.FileName));
                LoPicPath1 = fileDialog.FileName;
            }
        }

        /// <summary>
        /// Second LoRa preview, copied as 2.png on save.
        /// </summary>
        private void Lo_Pic2_Change(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "图片文件(*.png)|*.png*";
            if (fileDialog.ShowDialog() == true)
            {
                Lo_Pic2.Source = new BitmapImage(new Uri(fileDialog.FileName));
                LoPicPath2 = fileDialog.FileName;
            }
        }

        /// <summary>
        /// Third LoRa preview, copied as 3.png on save.
        /// </summary>
        private void Lo_Pic3_Change(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "图片文件(*.png)|*.png*";
            if (fileDialog.ShowDialog() == true)
            {
                Lo_Pic3.Source = new BitmapImage(new Uri(fileDialog.FileName));
                LoPicPath3 = fileDialog.FileName;
            }
        }

        /// <summary>
        /// Writes a LoRa entry to LoRa/&lt;title&gt;/Note.xml, with a LoRa root, a Title attribute,
        /// Trigger, Desc and Percent, then copies pending previews and attachments. Title cleaning,
        /// the overwrite prompt and the two branches follow the same pattern as Save.
        /// Lo_List_Changed reads the same element names back.
        /// </summary>
        public void LoSave()
        {
            //保存难点在于 类似XML一样，数据的保存要清晰而规律
            string symbol = @"[\\/*:?""<>|]";
            string title = Regex.Replace(this.Lo_Title.Text, symbol, "");
            // As in Save, such a title would name the LoRa folder itself.
            if (title.Trim(' ', '.') == "")
            {
                Functions.Message("请先填写模板标题。", "保存失败", "w", this);
                return;
            }
            if (Directory.Exists(Functions.subPath + "/LoRa//" + title + "/"))
            {
                MessageBoxResult messageBoxResult = MessageBoxX.Show("模板 <" + title + "> 已存在，是否覆盖参数?", "覆盖数据", this, MessageBoxButton.YesNo);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    Directory.CreateDirectory(Functions.subPath + "/LoRa//" + title + "/Files/");
                    XmlTextWriter xmlWriter = new XmlTextWriter(Functions.subPath + "/LoRa//" + title + @"//Note.xml", System.Text.Encoding.UTF8);
                    xmlWriter.Formatting = Formatting.Indented;
                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteStartElement("LoRa");
                    xmlWriter.WriteAttributeString("Title", title);
                    xmlWriter.WriteElementString("Trigger", Functions.RichtxtboxOutput(this.Lo_Trigger));
                    xmlWriter.WriteElementString("Desc", Functions.RichtxtboxOutput(this.Lo_Desc));
                    // The slider value is stored as text via ToString and read back with
                    // float.Parse in Lo_List_Changed, e.g. 0.8 is written as 0.8 and restored as
                    // 0.8.
                    xmlWriter.WriteElementString("Percent", Lo_Slider.Value.ToString());
                    xmlWriter.WriteEndElement();

                    xmlWriter.Close();

                    try
                    {
                        // Pictures and attachments are copied in this order. Any copy that throws
                        // skips every copy after it in the block, while the note stays written.
                        if (LoPicPath1 != null)
                        {
                            System.IO.File.Copy(LoPicPath1, Functions.subPath + "/LoRa//" + title + @"//1.png", true);
                        }
                        if (LoPicPath2 != null)
                        {
                            System.IO.File.Copy(LoPicPath2, Functions.subPath + "/LoRa//" + title + @"//2.png", true);
                        }
                        if (LoPicPath3 != null)
                        {
                            System.IO.File.Copy(LoPicPath3, Functions.subPath + "/LoRa//" + title + @"//3.png", true);
                        }
                        if (EMBPath != null)
                        {
                            // The attachment is renamed to EMB and keeps its extension, e.g. a
                            // picked style.pt becomes Files/EMB.pt, the name Lo_List_Changed
                            // checks.
                            System.IO.File.Copy(EMBPath, Functions.subPath + "/LoRa//" + title + @"/Files/EMB" + Path.GetExtension(EMBPath), true);
                        }
                        if (LoRaPath != null)
                        {
                            // Same renaming for the LoRa file: x.safetensors becomes
                            // Files/LoRa.safetensors and y.pt becomes Files/LoRa.pt.
                            System.IO.File.Copy(LoRaPath, Functions.subPath + "/LoRa//" + title + @"/Files/LoRa" + Path.GetExtension(LoRaPath), true);
                        }
                    }
                    catch
                    {
                        Functions.Message("请在保存完成之前保留预览图片/附件的原文件。", "复制附件失败", "e", this);
                    }
                    Notice.Show("保存成功(LoRa)", "完成", 2, MessageBoxIcon.Success);
                }
                else
                {

                }
            }
            else
            {
                // New entry: the folder and its Files subfolder are created first so the writer
                // and the copies have a target.
                Directory.CreateDirectory(Functions.subPath + "/LoRa//" + title + "/");
                Directory.CreateDirectory(Functions.subPath + "/LoRa//" + title + "/Files/");
                XmlTextWriter xmlWriter = new XmlTextWriter(Functions.subPath + "/LoRa//" + title + @"//Note.xml", System.Text.Encoding.UTF8);
                xmlWriter.Formatting = Formatting.Indented;
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("LoRa");
                xmlWriter.WriteAttributeString("Title", title);
                xmlWriter.WriteElementString("Trigger", Functions.RichtxtboxOutput(this.Lo_Trigger));
                xmlWriter.WriteElementString("Desc", Functions.RichtxtboxOutput(this.Lo_Desc));
                xmlWriter.WriteElementString("Percent", Lo_Slider.Value.ToString());
                xmlWriter.WriteEndElement();

                xmlWriter.Close();

                try
                {
                    if (LoPicPath1 != null)
                    {
                        System.IO.File.Copy(LoPicPath1, Functions.subPath + "/LoRa//" + title + @"//1.png");
                    }
                    if (LoPicPath2 != null)
                    {
                        System.IO.File.Copy(LoPicPath2, Functions.subPath + "/LoRa//" + title + @"//2.png");
                    }
                    if (LoPicPath3 != null)
                    {
                        System.IO.File.Copy(LoPicPath3, Functions.subPath + "/LoRa//" + title + @"//3.png");
                    }
                    if (EMBPath != null)
                    {
                        System.IO.File.Copy(EMBPath, Functions.subPath + "/LoRa//" + title + @"/Files/EMB" + Path.GetExtension(EMBPath));
                    }
                    if (LoRaPath != null)
                    {
                        System.IO.File.Copy(LoRaPath, Functions.subPath + "/LoRa//" + title + @"/Files/LoRa" + Path.GetExtension(LoRaPath));
                    }
                }
                catch
                {
                    Functions.Message("请在保存完成之前保留预览图片/附件的原文件。", "复制附件失败", "e", this);
                }
                Notice.Show("保存成功(LoRa)", "完成", 2, MessageBoxIcon.Success);
            }
            // The list refreshes after every path past the title check, including when the user
            // answers No.
            RefreshLoList();
        }

        //save button
        #region
        private void Lo_Save(object sender, RoutedEventArgs e)
        {
            // Same save that Ctrl+S runs on the second tab.
            LoSave();

        }
        #endregion

        /// <summary>
        /// Opens the selected LoRa entry's folder. With nothing selected, the LoRa folder itself
        /// opens, and any failure is ignored.
        /// </summary>
        private void OpenLoFolder(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(Functions.subPath + string.Format(@"/LoRa/{0}", Lo_List.SelectedValue));
            }
            catch
            {

            }
        }


        /// <summary>
        /// Refilters the LoRa list on each change, using the same ordinal substring rule as the
        /// template search.
        /// </summary>
        private void Lo_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            RefreshLoList();
        }

        /// <summary>
        /// Only records the path and updates the label; LoSave copies the file later, so the source
        /// must still be in place then. The filter allows the .pt and .safetensors extensions that
        /// Lo_List_Changed checks for.
        /// </summary>
        private void Lo_InLoRa(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "LoRa文件(*.pt;*.safetensors)|*.pt;*.safetensors";
            if (fileDialog.ShowDialog() == true)
            {
                LoRaPath = fileDialog.FileName;
                Lo_LoRa.Content = "\xF15B" + " 已嵌入 LoRa 源文件";
            }
        }


        /// <summary>
        /// EMB picker, limited to .pt, the one extension Lo_List_Changed checks for an EMB
        /// attachment.
        /// </summary>
        private void Lo_InEMB(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "EMB文件(*.pt)|*.pt";
            if (fileDialog.ShowDialog() == true)
            {
                EMBPath = fileDialog.FileName;
                Lo_EMB.Content = "\xF15B" + " 已嵌入 EMB 源文件";
            }
        }

        /// <summary>
        /// Same guard as the template delete: without a selection, the path would reduce to the
        /// LoRa folder itself.
        /// </summary>
        private void Lo_Delete(object sender, RoutedEventArgs e)
        {
            if (Lo_List.SelectedItems.Count == 0)
            {
                Functions.Message("请先在左侧选中一个模板。", "删除失败", "w", this);
            }
            else
            {
                MessageBoxResult messageBoxResult = MessageBoxX.Show(string.Format("<{0}> ", Lo_List.SelectedValue), "确认删除模板", this, MessageBoxButton.YesNo);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    // Removes the entry folder together with its pictures and Files attachments.
                    Directory.Delete(Functions.subPath + "/LoRa/" + string.Format("/{0}/", Lo_List.SelectedValue), true);
                    RefreshLoList();
                    Notice.Show("删除成功", "完成", 2, MessageBoxIcon.Success);
                }
            }
        }
        /// <summary>
        /// Clearing the picture paths, EMBPath and LoRaPath keeps pictures and attachments of the
        /// previous entry out of a new one. The pictures and labels are reset to match.
        /// </summary>
        private void Lo_Create(object sender, RoutedEventArgs e)
        {
            Lo_Pic1.Source = DefaultImage;
            Lo_Pic2.Source = DefaultImage;
            Lo_Pic3.Source = DefaultImage;
            LoPicPath1 = null;
            LoPicPath2 = null;
            LoPicPath3 = null;

            // Placeholder title; saving it unchanged creates an entry with exactly this name.
            Lo_Title.Text = "这是一个未命名的新LoRa模板···";
            Functions.RichtxtboxInput("", Lo_Trigger);
            Functions.RichtxtboxInput("", Lo_Desc);

            Lo_EMB.Content = "\xF016" + " 未嵌入 EMB 源文件";
            Lo_LoRa.Content = "\xF016" + " 未嵌入 LoRa 源文件";

            EMBPath = null;
            LoRaPath = null;

            // If an entry was selected, Lo_List_Changed runs with no selected item and loads
            // nothing, so the blank fields stay.
            Lo_List.UnselectAll();

        }
        /// <summary>
        /// Mirrors RefreshTemplateList for the LoRa folder: it lists all subfolder names when
        /// Lo_Search is empty, otherwise those containing its text. A missing LoRa folder leaves
        /// the list as it was.
        /// </summary>
        public void RefreshLoList()
        {
            if (String.IsNullOrEmpty(Lo_Search.Text))
            {
                if (Directory.Exists(Functions.subPath + "/LoRa/"))
                {
                    Lo_List.Items.Clear();

                    string[] directories = Directory.GetDirectories(Functions.subPath + "/LoRa/", "*", SearchOption.TopDirectoryOnly);

                    foreach (string directory in directories)
                    {
                        Lo_List.Items.Add(Path.GetFileName(directory));
                    }

                }
                else
                {

                }
            }
            else
            {
                if (Directory.Exists(Functions.subPath + "/LoRa/"))
                {
                    Lo_List.Items.Clear();

                    string[] directories = Directory.GetDirectories(Functions.subPath + "/LoRa/", "*", SearchOption.TopDirectoryOnly);

                    foreach (string directory in directories)
                    {
                        if (Path.GetFileName(directory).Contains(Lo_Search.Text))
                            Lo_List.Items.Add(Path.GetFileName(directory));

                    }

                }
                else
                {

                }
            }

        }

        /// <summary>
        /// Loads the selected entry. Pending picture and attachment paths are cleared first, so
        /// saving after a switch keeps the stored attachments unless new ones are picked. The
        /// labels below report what the entry's Files folder already holds.
        /// </summary>
        private void Lo_List_Changed(object sender, SelectionChangedEventArgs e)
        {
            LoPicPath1 = null;
            LoPicPath2 = null;
            LoPicPath3 = null;
            EMBPath = null;
            LoRaPath = null;
            if (Lo_List.Items.Count != 0)
            {
                if (Lo_List.SelectedItem != null)
                {
                    Lo_Title.Text = Lo_List.SelectedValue.ToString();

                    XmlDocument doc = new XmlDocument();
                    doc.Load(Functions.subPath + string.Format(@"/LoRa/{0}/Note.xml", Lo_List.SelectedValue));


                    XmlNodeList nodelist = doc.GetElementsByTagName("Trigger");
                    Functions.RichtxtboxInput(nodelist[0].InnerText, Lo_Trigger);
                    nodelist = doc.GetElementsByTagName("Desc");
                    Functions.RichtxtboxInput(nodelist[0].InnerText, Lo_Desc);

                    nodelist = doc.GetElementsByTagName("Percent");
                    // Percent must be present and parse as a number, or loading stops with an
                    // exception before the pictures and labels are updated.
                    Lo_Slider.Value = float.Parse(nodelist[0].InnerText);

                    // Each of the three previews falls back to DefaultImage when its PNG is
                    // missing.
                    if (File.Exists(Functions.subPath + string.Format(@"/LoRa/{0}/1.png", Lo_List.SelectedValue)))
                    {
                        Lo_Pic1.Source = Functions.GetBitmapImage(Functions.subPath + string.Format(@"/LoRa/{0}/1.png", Lo_List.SelectedValue));
                    }
                    else
                    {
                        Lo_Pic1.Source = DefaultImage;
                    }
                    if (File.Exists(Functions.subPath + string.Format(@"/LoRa/{0}/2.png", Lo_List.SelectedValue)))
                    {
                        Lo_Pic2.Source = Functions.GetBitmapImage(Functions.subPath + string.Format(@"/LoRa/{0}/2.png", Lo_List.SelectedValue));
                    }
                    else
                    {
                        Lo_Pic2.Source = DefaultImage;
                    }
                    if (File.Exists(Functions.subPath + string.Format(@"/LoRa/{0}/3.png", Lo_List.SelectedValue)))
                    {
                        Lo_Pic3.Source = Functions.GetBitmapImage(Functions.subPath + string.Format(@"/LoRa/{0}/3.png", Lo_List.SelectedValue));
                    }
                    else
                    {
                        Lo_Pic3.Source = DefaultImage;
                    }
                    // The labels depend only on what is on disk: Files/EMB.pt for EMB, and
                    // Files/LoRa.pt or Files/LoRa.safetensors for LoRa, the names LoSave gives the
                    // copies.
                    if (File.Exists(Functions.subPath + string.Format(@"/LoRa/{0}/Files/EMB.pt", Lo_List.SelectedValue)))
                    {
                        Lo_EMB.Content = "\xF15B" + " 已嵌入 EMB 源文件";
                    }
                    else
                    {
                        Lo_EMB.Content = "\xF016" + " 未嵌入 EMB 源文件";
                    }
                    if (File.Exists(Functions.subPath + string.Format(@"/LoRa/{0}/Files/LoRa.pt", Lo_List.SelectedValue))||File.Exists(Functions.subPath + string.Format(@"/LoRa/{0}/Files/LoRa.safetensors", Lo_List.SelectedValue)))
                    {
                        Lo_LoRa.Content = "\xF15B" + " 已嵌入 LoRa 源文件";
                    }
                    else
                    {
                        Lo_LoRa.Content = "\xF016" + " 未嵌入 LoRa 源文件";
                    }

                }
            }
        }


    }
}
