/*
 * Holds one page's image path, overcoat resource name and tab position, which QX10Print uses to
 * choose the rotation and to load the page.
 */
namespace FENLEDEX.Models.Printer.PrinterSpec.QX10
{
    /// <summary>
    /// QX印刷ページクラス
    /// </summary>
    public class QX10PrintPage
    {
        public string ImageFilePath { get; }

        public string OCResourceName { get; }

        public TabPositionType TabPosition { get; }

        public QX10PrintPage(string imageFilePath, string ocResourceName, TabPositionType tabPosition)
        {
            this.ImageFilePath = imageFilePath;
            this.OCResourceName = ocResourceName;
            this.TabPosition = tabPosition;
        }
    }
}
