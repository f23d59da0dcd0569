using Panuon.UI.Silver;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace PelsaRio
{
    internal static class Functions
    {
        /// <summary>
        /// Folder holding CustomTags.xml; it must be set before Settings opens, since paths are
        /// built by appending "/CustomTags.xml".
        /// </summary>
        public static string subPath;

        /// <summary>
        /// Does nothing until the window is loaded. An icon of "i", "e", "s" or "w" picks the box's
        /// icon; any other value keeps the default.
        /// </summary>
        public static void Message(string message, string title, string icon, WindowX w)
        {
            if (w.IsLoaded)
            {
                Panuon.UI.Silver.Core.MessageBoxXConfigurations config = new Panuon.UI.Silver.Core.MessageBoxXConfigurations();
                switch (icon)
                {
                    case "i"  : config.MessageBoxIcon = Panuon.UI.Silver.MessageBoxIcon.Info   ; break;
                    case "e"  : config.MessageBoxIcon = Panuon.UI.Silver.MessageBoxIcon.Error  ; break;
                    case "s"  : config.MessageBoxIcon = Panuon.UI.Silver.MessageBoxIcon.Success; break;
                    case "w"  : config.MessageBoxIcon = Panuon.UI.Silver.MessageBoxIcon.Warning; break;
                }
                config.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                MessageBoxX.Show(message, title, w, MessageBoxButton.OK, config);
            }
        }

        public static void RichtxtboxInput(string txt, RichTextBox richtxtbox)
        {
            Run run = new Run(txt);
            Paragraph paragraph = new Paragraph();
            paragraph.Inlines.Add(run);
            richtxtbox.Document.Blocks.Clear();
            richtxtbox.Document.Blocks.Add(paragraph);
        }

        public static string RichtxtboxOutput(RichTextBox rb)
        {
            TextRange textRange = new TextRange(rb.Document.ContentStart, rb.Document.ContentEnd);
            return textRange.Text;
        }
        public static BitmapImage GetBitmapImage(string fileName)
        {
            if (!File.Exists(fileName))
                return null;
            // Image.FromStream needs this stream to stay open while the image is used, so it is
            // closed only after the JPEG copy is saved. Both are released even when decoding or
            // saving throws, so the file is not left locked.
            using (FileStream image_stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            //该方法返回为图像
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(image_stream))
            {
                MemoryStream ms = new MemoryStream();
                //将图像保存为流
                image.Save(ms, ImageFormat.Jpeg);
                // Rewind after saving, or BitmapImage would start reading at the end of the stream.
                ms.Position = 0;

                BitmapImage bitmapImage = new BitmapImage();

                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                //关键:设置图像为立即加载
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }

    }
}
