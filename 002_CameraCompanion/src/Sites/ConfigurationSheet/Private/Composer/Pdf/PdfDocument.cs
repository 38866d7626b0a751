namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using MigraDocCore.DocumentObjectModel;
    using MigraDocCore.DocumentObjectModel.Tables;
    using Font = System.Drawing.Font;
    using ImageSource = MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource;

    /// <summary>
    /// PdfDocument represents a PDF document
    /// </summary>
    internal class PdfDocument
    {
        private const int TitleFontSize = 14;
        private const double MarginInCentimeter = 1.7;

        private readonly Document document;
        private readonly Font font;

        // MigraDocCore reads the image files of a document through the image source that is set, here ImageSharp's.
        static PdfDocument()
        {
            // Assigns an image source only when none is set yet, so one set elsewhere is kept. It
            // must be in place before ImageSource.FromFile is used for the footer logo.
            ImageSource.ImageSourceImpl = ImageSource.ImageSourceImpl ?? new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfDocument"/> class.
        /// </summary>
        /// <param name="font">The font</param>
        public PdfDocument(Font font)
        {
            this.document = new Document();
            this.document.DefaultPageSetup.LeftMargin = Unit.FromCentimeter(MarginInCentimeter);
            this.document.DefaultPageSetup.RightMargin = Unit.FromCentimeter(MarginInCentimeter);
            this.document.DefaultPageSetup.TopMargin = Unit.FromCentimeter(MarginInCentimeter);
            this.document.DefaultPageSetup.BottomMargin = Unit.FromCentimeter(MarginInCentimeter);
            // This is the only section ever added. Sections[0], LastSection and the last section's
            // footer are therefore all the same section, and the header therefore covers every
            // page.
            this.document.AddSection();
            this.font = font;

            // Set default font to document.
            var s = document.Styles["Normal"];
            // The caller owns the font and disposes of it. Only its name and size are copied into
            // the Normal style here.
            s.Font.Name = font.Name;
            s.Font.Size = font.Size;
        }

        /// <summary>
        /// Gets a value representing the page content width
        /// </summary>
        public double PageContentWidth
        {
            get
            {
                // Unit values are cast to numbers in one common unit so they can be subtracted.
                // For example, a 21 cm page minus 2 × 1.7 cm margins leaves 17.6 cm.
                var margins = (float)this.document.DefaultPageSetup.LeftMargin +
                              (float)this.document.DefaultPageSetup.RightMargin;
                return (float)this.document.DefaultPageSetup.PageWidth - margins;
            }
        }

        /// <summary>
        /// Add a document title
        /// </summary>
        /// <param name="siteName">The document title</param>
        public void AddDocumentTitle(string siteName)
        {
            // The title is a one-cell table spanning the content width, shaded in the table
            // colour, with white text.
            var table = new Table
            {
                Borders =
                              {
                                  Width = 0.1,
                                  Color = this.telvonexColor
                              }
            };
            table.AddColumn(this.PageContentWidth);

            var row = new Row { Shading = { Color = this.telvonexColor } };
            var innerCell = row.Cells[0];
            innerCell.Format.Alignment = ParagraphAlignment.Center;
            innerCell.Format.Font.Color = Colors.White;
            innerCell.Format.Font.Name = this.font.Name;
            innerCell.Format.Font.Size = TitleFontSize;
            innerCell.AddParagraph(siteName);
            table.Rows.Add(row);

            this.document.LastSection.Add(table);
            // The empty paragraph separates this block from the next table.
            this.AddParagraphSpacing();
        }

        /// <summary>
        /// Add a PDF table to end of the document
        /// </summary>
        /// <param name="pdfTable">The PDF table</param>
        public void AddTable(PdfTable pdfTable)
        {
            this.document.LastSection.Add(pdfTable.ConvertToTable());
            this.AddParagraphSpacing();
        }

        /// <summary>
        /// Add a header to the document
        /// </summary>
        /// <param name="productName">The product name</param>
        /// <param name="version">The verion</param>
        [SuppressMessage(
            "Microsoft.Globalization",
            "CA1303:Do not pass literals as localized parameters",
            MessageId = "MigraDoc.DocumentObjectModel.Paragraph.AddText(System.String)", 
            Justification = "Paranthesis is not localized")]
        public void AddDocumentHeader(string productName, string version)
        {
            // Three equal columns, each a third of the content width, hold the product and
            // version, the creation time, and the page number.
            var maxColumnWidth = this.PageContentWidth / 3;
            var table = this.document.Sections[0].Headers.Primary.AddTable();
            table.AddColumn(maxColumnWidth);
            table.AddColumn(maxColumnWidth);
            table.AddColumn(maxColumnWidth);

            var row = table.AddRow();
            row.Format.Font.Color = this.telvonexColor;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].AddParagraph(string.Join(" ", productName, version));
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            // The time is taken when the header is built, in the current culture's format.
            row.Cells[1].AddParagraph(DateTime.Now.ToString(CultureInfo.CurrentCulture));
            row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
            var paragraph = row.Cells[2].AddParagraph();
            // The page field and the page-count field render as, for example, "2 (5)" on page 2 of
            // 5.
            paragraph.AddPageField();
            paragraph.AddText(" (");
            paragraph.AddNumPagesField();
            paragraph.AddText(")");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
        }

        /// <summary>
        /// Add a footer to the document
        /// </summary>
        /// <param name="imagePath">
        /// The  location path of image which corresponds to the company logo of the company hosting the site
        /// </param>
        public void AddDocumentFooter(string imagePath)
        {
            // A null or empty path means no footer is added at all.
            if (string.IsNullOrEmpty(imagePath))
            {
                return;
            }
            var footer = this.document.Sections[this.document.Sections.Count - 1].Footers
                .Primary;
            footer.Format.SpaceAfter = Unit.FromCentimeter(0);
            footer.Format.SpaceBefore = Unit.FromCentimeter(0);

            var paragraph = footer.AddParagraph();
            paragraph.Format.Alignment = ParagraphAlignment.Right;
            // The logo width is 30 mm.
            paragraph.AddImage(ImageSource.FromFile(imagePath)).Width = Unit.FromMillimeter(LogoWidth);
        }

        /// <summary>
        /// Convert current document into a MigraDoc.DocumentObjectModel.Document
        /// </summary>
        /// <returns><see cref="Document"/></returns>
        internal Document ConvertToDocument()
        {
            // Returns the live document, not a copy. Later Add calls still change what the caller
            // holds.
            return this.document;
        }

        /// <summary>
        /// Arguments are alpha, red, green and blue: an opaque grey used for borders, shading and
        /// header text.
        /// </summary>
        private readonly Color telvonexColor = new Color(255, 85, 85, 85);

        private const double LogoWidth = 30;

        private const string Separator = " ";
        private const string ParanthesisStart = " (";
        private const string ParanthesisEnd = ")";

        private void AddParagraphSpacing()
        {
            this.document.LastSection.AddParagraph();
        }
    }
}
