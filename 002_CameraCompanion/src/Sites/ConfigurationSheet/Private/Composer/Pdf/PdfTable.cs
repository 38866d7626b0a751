namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using MigraDocCore.DocumentObjectModel;
    using MigraDocCore.DocumentObjectModel.Tables;
    using MigraDocCore.DocumentObjectModel.Shapes;
    using PdfSharpCore.Drawing;
    using PdfSharpCore.Pdf;
    using Color = MigraDocCore.DocumentObjectModel.Color;
    using Font = System.Drawing.Font;
    using Image = System.Drawing.Image;
    using ImageSource = MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource;

    /// <summary>
    /// PdfTable representes a table in a PDF
    /// </summary>
    internal class PdfTable
    {
        private readonly MigraDocCore.DocumentObjectModel.Tables.Table table;
        private readonly Unit firstColumnWidth = Unit.FromCentimeter(3);
        private readonly Unit columnWidth;
        private readonly Font font;
        private readonly int maxWordWidth;
        private readonly Color telvonexColor = new Color(255, 85, 85, 85);

        private const double ImageScaleFactor = 0.94;
        private const int CategoryFontSize = 9;
        private const int MaxColumns = 5;
        private const double SnapshotHeight = 2.75;
        private const int ArabicMaxWordWidth = 70;
        private const int DefaultMaxWordWidth = 95;

        private const string ArabicLanguageCode = "ar";

        private readonly int columns;
        private int totalColumns;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfTable"/> class.
        /// </summary>
        /// <param name="columns">
        /// The number of columns including the first column containing configuration group items
        /// </param>
        /// <param name="contentWidth">The content width</param>
        /// <param name="font">The font</param>
        public PdfTable(int columns, double contentWidth, Font font)
        {
            // columns counts the label column plus one column per camera.
            this.columns = columns;

            this.table = new Table
            {
                Borders =
                              {
                                  Width = 0.1,
                                  Color = this.telvonexColor
                              }
            };
            // The first column holds the category item labels in bold.
            this.table.AddColumn(this.firstColumnWidth).Format.Font.Bold = true;

            // The width is always split as if MaxColumns were used, so camera columns are equally
            // wide in every table. For example, (17.6 cm − 3 cm) / 4 = 3.65 cm, and a table with
            // fewer cameras is narrower than the page.
            this.columnWidth = (contentWidth - (double)this.firstColumnWidth) / (MaxColumns - 1);
            for (var i = 1; i < columns; i++)
            {
                this.table.AddColumn(this.columnWidth);
            }

            // An Arabic UI uses a smaller limit, 70 instead of 95, in the units MeasureString
            // returns.
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals(ArabicLanguageCode))
            {
                this.maxWordWidth = ArabicMaxWordWidth;
            }
            else
            {
                this.maxWordWidth = DefaultMaxWordWidth;
            }

            this.font = font;
        }

        /// <summary>
        /// Add a table category (a colored bar across entire <see cref="Row"/>
        /// </summary>
        /// <param name="categoryText">Text to add to category</param>
        public void AddTableCategory(string categoryText)
        {
            var row = new Row { Shading = { Color = this.telvonexColor } };
            var cell = row.Cells[0];
            cell.Format.Font.Bold = false;
            cell.Format.Font.Color = Colors.White;
            cell.Format.Font.Size = CategoryFontSize;
            // Spans every column of this table, so the bar is as wide as the table.
            cell.MergeRight = this.columns - 1;
            cell.AddParagraph(categoryText);
            table.Rows.Add(row);
        }

        /// <summary>
        /// Add row to table
        /// </summary>
        /// <param name="content">List of strings corresponding to row content</param>
        public void AddTableRow(params string[] content)
        {
            // Add one row but enough columns available as defined in constructor
            var rowItem = this.table.AddRow();
            // content must not have more entries than the table has columns.
            for (var i = 0; i < content.Length; i++)
            {
                rowItem.Cells[i].AddParagraph(content[i]);
            }
        }

        /// <summary>
        /// Add column to table
        /// </summary>
        /// <param name="content">List of strings corresponding to column content</param>
        public void AddTableColumn(params string[] content)
        {
            // Calculate current column and increment the total number of columns
            var currentColumn = this.totalColumns++ % this.columns;

            // If column is equal to 0, this means we need to add a new set of rows for each of the 
            // strings in the list
            if (currentColumn == 0)
            {
                for (var i = 0; i < content.Length; i++)
                {
                    this.table.AddRow();
                }
            }

            // For each row, the appropriate string is added to the current column which is now offset
            // by all the already added columns (the first column should always be empty)
            for (var i = 0; i < content.Length; i++)
            {
                // Rows are addressed from the end of the table, so category bars added between
                // blocks do not shift the current block.
                this.table.Rows[i + this.table.Rows.Count - content.Length].Cells[currentColumn].AddParagraph(
                    this.InsertSpacesInLongWords(content[i]));
            }
        }

        /// <summary>
        /// Add snapshot row to table
        /// </summary>
        /// <param name="imagePaths">A list of paths to the image files, first image considered camera title snapshot</param>
        /// <param name="images">A list of image objects corresponding to each image path</param>
        public void AddSnapshotRow(IList<string> imagePaths, IEnumerable<Image> images)
        {
            // imagePaths[i] and imageList[i] must describe the same camera, in the same order and
            // with the same count.
            var imageList = images.ToList();
            // A fixed 2.75 cm height keeps large snapshots from stretching the row.
            var imagesFormatType = new Row 
            { 
                Height = Unit.FromCentimeter(SnapshotHeight),
                HeightRule = RowHeightRule.Exactly, 
                VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center,
                Format = { Alignment = ParagraphAlignment.Center } 
            };

            for (var i = 0; i < imagePaths.Count; i++)
            {   
                var snapshotPath = imagePaths[i];
                // Skipping a null path leaves its cell empty, but i still advances, so later
                // snapshots keep their own columns.
                if(snapshotPath == null)
                {
                    continue;
                }

                // Cell 0 is the label column. Snapshot i goes into camera column i + 1.
                var cell = imagesFormatType.Cells[i + 1];
                cell.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                cell.Format.Alignment = ParagraphAlignment.Center;

                var image = cell.AddParagraph().AddImage(ImageSource.FromFile(snapshotPath));
                image.LockAspectRatio = true;

                // The pixel-to-cell ratios decide which side limits the image. For example,
                // 1600×900 pixels in a 100-unit column and a 78-unit row gives 16 > 11.5, so the
                // image is fitted to the width. The 0.94 scale then leaves a small margin in the
                // cell.
                if (imageList[i].Width / (float)this.columnWidth > imageList[i].Height / (float)imagesFormatType.Height)
                {
                    image.Width = this.columnWidth;
                    image.ScaleWidth = ImageScaleFactor;
                }
                else
                {
                    image.Height = imagesFormatType.Height;
                    image.ScaleHeight = ImageScaleFactor;
                }
            }

            // Inserting at index 0 keeps the snapshots on top, whenever this is called.
            this.table.Rows.InsertObject(0, imagesFormatType);
        }

        /// <summary>
        /// Make the table keep together
        /// </summary>
        public void KeepTogether()
        {
            // Ties row 0 to every following row so the table is not split across pages when it
            // fits on one. This must run after the last row is added, and it needs at least one
            // row.
            this.table.Rows[0].KeepWith = this.table.Rows.Count - 1;
        }

        /// <summary>
        /// Convert current table into a MigraDoc.DocumentObjectModel.Tables.Table
        /// </summary>
        /// <returns><see cref="MigraDoc.DocumentObjectModel.Tables.Table"/></returns>
        internal MigraDocCore.DocumentObjectModel.Tables.Table ConvertToTable()
        {
            return this.table;
        }

        /// <summary>
        /// Forces a line break and adds a space before too long words
        /// </summary>
        /// <param name="content">The text</param>
        /// <returns>The string corresponding to the given content</returns>
        private string InsertSpacesInLongWords(string content)
        {
            // A throwaway PDF page exists only to get an XGraphics for measuring. It is created
            // again for every cell.
            using (var document = new PdfSharpCore.Pdf.PdfDocument())
            {
                using (var graphics = XGraphics.FromPdfPage(document.AddPage()))
                {
                    var xFont = new XFont(this.font.Name, this.font.Size);

                    // Whitespace-only text is returned unchanged.
                    if (content.Trim().Length > 0)
                    {
                        var size = graphics.MeasureString(content, xFont);

                        // Only text wider than maxWordWidth as a whole is rewritten.
                        if (size.Width > this.maxWordWidth)
                        {
                            var sb = new StringBuilder();
                            var currentWordBuffer = new StringBuilder();
                            foreach (var currentChar in content)
                            {
                                currentWordBuffer.Append(currentChar);

                                size = graphics.MeasureString(currentWordBuffer.ToString(), xFont);

                                // The space goes in before the character that made the buffer too
                                // wide, so the renderer can break there. That character is flushed
                                // with the buffer, and measuring restarts after it.
                                if (size.Width > this.maxWordWidth)
                                {
                                    currentWordBuffer.Insert(currentWordBuffer.Length - 1, " ");
                                    sb.Append(currentWordBuffer);
                                    currentWordBuffer.Clear();
                                }
                                else if (char.IsWhiteSpace(currentChar))
                                {
                                    sb.Append(currentWordBuffer);
                                    currentWordBuffer.Clear();
                                }
                            }

                            sb.Append(currentWordBuffer);
                            return sb.ToString();
                        }
                    }

                    return content;
                }
            }
        }
    }
}
