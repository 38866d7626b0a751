/*
 * Builds a PDF configuration sheet from site data. It validates the input first, then writes the
 * camera snapshots and the company logo to temporary PNG files through `IImageFileService`. It
 * lays out a header, a title, and one table for every group of up to four cameras, and adds the
 * logo as a footer before `IPdfCreatorService` saves the file. The first `SheetData` entry
 * supplies the row labels rather than a camera. The temp folder is removed whether or not building
 * or saving the PDF succeeds.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Threading;
    using CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf;

    /// <summary>
    /// SheetComposerService is used to create a PDF configuration sheet
    /// </summary>
    internal class SheetComposerService : ISheetComposerService
    {
        /// <summary>
        /// Matches `PdfTable`'s five-column layout: one label column plus four camera columns.
        /// </summary>
        private const int CamerasPerTable = 4;
        private const int FontSize = 8;
        private const string JapaneseChineseFont = "KaiTi";
        private const string KoreanFont = "Malgun Gothic";
        private const string FallbackFont = "Arial";
        /// <summary>
        /// Tried first; the localized fonts are used only when this family is missing.
        /// </summary>
        private const string DefaultFont = "Arial Unicode MS";

        private const string KoreanLanguageCode = "ko";
        private const string JapaneseLanguageCode = "ja";
        private const string ChineseLanguageCode = "zh";

        private readonly IPdfCreatorService pdfCreatorService;
        private readonly IImageFileService imageFileService;

        /// <summary>
        /// Initializes a new instance of the <see cref="SheetComposerService"/> class using autofac container.
        /// </summary>
        /// <param name="pdfCreatorService">The PDF creator service</param>
        /// <param name="imageFileService">The image file service</param>
        public SheetComposerService(IPdfCreatorService pdfCreatorService, IImageFileService imageFileService)
        {
            this.pdfCreatorService = pdfCreatorService;
            this.imageFileService = imageFileService;
        }

        /// <summary>
        /// Create a pdf configuration sheet
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="siteSheetData">The site sheet data to create configuration sheet from</param>
        /// <returns>Task</returns>
        /// <exception cref="ConfigurationSheetException">Could not validate the site sheet data</exception>
        public async Task CreateConfigurationSheetAsync(string filePath, SiteSheetData siteSheetData)
        {
            Parameter.RequiresNotNullOrWhiteSpace(filePath, nameof(filePath));
            Parameter.RequiresNotNull(siteSheetData, nameof(siteSheetData));

            // Validation runs before any temp file is written, so rejected data leaves nothing on
            // disk.
            ValidateSiteSheetData(siteSheetData);

            // The title entry has no snapshot, so `snapshotPaths[k]` belongs to the camera that
            // follows the title at position k.
            var snapshotPaths =
                await this.imageFileService.SaveImagesAsync(GetSnapshots(siteSheetData));
            // The logo goes into the same temp folder, so the single cleanup below removes both
            // batches.
            var logoPaths =
                await this.imageFileService.SaveImagesAsync(new[] { siteSheetData.CompanyLogo });

            try
            {
                await
                    this.CreatePdfDocumentAsync(
                        filePath,
                        siteSheetData,
                        snapshotPaths,
                        logoPaths.FirstOrDefault());
            }
            finally
            {
                // Ensure that even if saving or loading of the pdf fails,
                // we clear all temp images, regardless.
                this.imageFileService.RemoveTempFolder();
            }
        }

        private static void ValidateSiteSheetData(SiteSheetData siteSheetData)
        {
            // At least the title entry plus one camera is required.
            if (siteSheetData.SheetData.Count < 2)
            {
                throw new ConfigurationSheetException("Site sheet validation failed, no camera data", null);
            }

            var titleSheetData = siteSheetData.SheetData.First();
            if (titleSheetData.Snapshot != null)
            {
                throw new ConfigurationSheetException(
                    "The first camera sheet data (used for titles) should not contain a snapshot.",
                    null);
            }

            // With the title entry excluded, every other entry needs a snapshot. For example, five
            // entries require exactly four snapshots.
            if (siteSheetData.SheetData.Count(data => data.Snapshot != null)
                != siteSheetData.SheetData.Count - 1)
            {
                throw new ConfigurationSheetException("All cameras must have a snapshot.", null);
            }

            var categoryCount = titleSheetData.ConfigurationGroups.Count;

            // Every entry, title included, must have as many configuration groups as the title.
            if (siteSheetData.SheetData.Any(s => s.ConfigurationGroups.Count != categoryCount))
            {
                throw new ConfigurationSheetException(
                    "Site sheet validation failed, the size of the categories does not match.",
                    null);
            }

            ValidateCategoryData(siteSheetData, titleSheetData);
        }

        private static void ValidateCategoryData(SiteSheetData siteSheetData, CameraSheetData titleData)
        {
            // Check that we have a Device data for every Category that exist in the Title sheet
            foreach (var categoryGroup in titleData.ConfigurationGroups)
            {
                // The title's item count is the expected count for this category in every entry.
                var dataItemCount = categoryGroup.CategoryData.Count;
                foreach (var cameraSheetData in siteSheetData.SheetData)
                {
                    // Collects the item lists of every group whose category name equals the
                    // title's name; several matches mean duplicate names.
                    var validCategoryCount =
                        cameraSheetData.ConfigurationGroups.Where(
                            group => string.Equals(group.Category, categoryGroup.Category)).Select(
                                group => group.CategoryData).ToList();

                    // Fails unless exactly one group matches and its item count equals the
                    // title's. This also applies to the title itself, so duplicate category names
                    // in the title are rejected. When no group matches, the message reports 0.
                    if (validCategoryCount.Count != 1
                        || validCategoryCount.First().Count != dataItemCount)
                    {
                        throw new ConfigurationSheetException(
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "Site sheet validation failed, data items mismatch in {0}, expected {1} but was {2}",
                                categoryGroup.Category,
                                dataItemCount,
                                validCategoryCount.Select(data => data.Count).FirstOrDefault()),
                            null);
                    }
                }
            }
        }

        private static IList<Image> GetSnapshots(SiteSheetData siteSheetData)
        {
            // Keeps `SheetData` order, which is the order the saved paths come back in.
            return siteSheetData.SheetData.Where(cameraData => cameraData.Snapshot != null).Select(
                cameraData => cameraData.Snapshot).ToList();
        }

        private async Task CreatePdfDocumentAsync(
            string filePath,
            SiteSheetData siteSheetData,
            IList<string> snapshotPaths,
            string logoPath)
        {
            // Use Font with name as defined since using an undefined font with XGraphics.MeasureString in
            // InsertSpacesInLongWords to check width of words will throw exceptions while loading a document.
            // This used hard coded font size, if user selected big font size, we may face the same exception. 
            using (var font = IsFontInstalled(DefaultFont) ? new Font(DefaultFont, FontSize) : GetLocalizedFont())
            {
                // The font is disposed only after the awaited save, so it outlives rendering.
                var pdfDocument = new PdfDocument(font);
                pdfDocument.AddDocumentHeader(siteSheetData.ProductName, siteSheetData.ProductVersion);
                pdfDocument.AddDocumentTitle(siteSheetData.SiteName);

                // Pass in title data and remove it from sheetData to not be included in generic categoryData
                var titleSheetData = siteSheetData.SheetData.First();
                // This removes the title from the caller's `SiteSheetData`. Afterwards
                // `SheetData[i]` and `snapshotPaths[i]` refer to the same camera.
                siteSheetData.SheetData.RemoveAt(0);

                // `<=` can run one extra pass. With eight cameras `i` takes 0, 4 and 8, and the
                // pass at 8 gets an empty list that `CreateTable` skips. With five cameras the
                // tables hold 4 and 1 cameras.
                for (var i = 0; i <= siteSheetData.SheetData.Count; i += CamerasPerTable)
                {
                    CreateTable(
                        siteSheetData.SheetData.Skip(i),
                        snapshotPaths.Skip(i),
                        pdfDocument,
                        titleSheetData,
                        font);
                }

                // `AddDocumentFooter` returns without a footer when the path is null or empty.
                pdfDocument.AddDocumentFooter(logoPath);

                await this.pdfCreatorService.SavePdfDocumentAsync(pdfDocument, filePath);
            }
        }

        private static void CreateTable(
            IEnumerable<CameraSheetData> cameraSheetData,
            IEnumerable<string> snapshotPaths,
            PdfDocument pdfDocument,
            CameraSheetData titleSheetData,
            Font font)
        {
            // Takes at most four cameras from the current offset.
            var sheetData = cameraSheetData.Take(CamerasPerTable).ToList();
            var imagePaths = snapshotPaths.Take(CamerasPerTable).ToList();

            // Handles the extra pass at the end of the list.
            if (!sheetData.Any())
            {
                return;
            }

            // One column per camera plus the label column.
            var pdfTable = new PdfTable(sheetData.Count + 1, pdfDocument.PageContentWidth, font);
            // Snapshot i goes into cell i+1, leaving the label column empty. The image objects
            // supply width and height for the scaling choice.
            pdfTable.AddSnapshotRow(imagePaths, sheetData.Select(a=>a.Snapshot));

            for (var configurationGroupsIndex = 0;
                configurationGroupsIndex < titleSheetData.ConfigurationGroups.Count;
                configurationGroupsIndex++)
            {
                // A shaded bar spanning all columns announces the category.
                pdfTable.AddTableCategory(
                    titleSheetData.ConfigurationGroups[configurationGroupsIndex].Category);
                // Each category makes exactly `columns` calls to `AddTableColumn`, one for labels
                // and one per camera. Its position counter therefore returns to 0 here, so the
                // labels open new rows in column 0. With three cameras, the labels land in column
                // 0 and the cameras fill columns 1 to 3.
                pdfTable.AddTableColumn(
                    titleSheetData.ConfigurationGroups[configurationGroupsIndex].CategoryData.ToArray());

                foreach (var data in sheetData)
                {
                    // Validation guarantees these arrays are as long as the labels, so they fill
                    // exactly the rows just added.
                    pdfTable.AddTableColumn(
                        data.ConfigurationGroups[configurationGroupsIndex].CategoryData.ToArray());
                }
            }

            // Binds the first row to all the others so the table is kept together.
            pdfTable.KeepTogether();
            pdfDocument.AddTable(pdfTable);
        }

        private static bool IsFontInstalled(string fontName)
        {
            using (var testFont = new Font(fontName, FontSize))
            {
                // When the family is missing, `System.Drawing` substitutes another font, so a
                // differing name shows the font is not installed.
                return string
                    .Equals(fontName, testFont.Name, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Picks a font by the UI language: Korean or Japanese/Chinese fonts when the language
        /// matches and the font exists, otherwise Arial.
        /// </summary>
        private static Font GetLocalizedFont()
        {
            //// Korean
            //// ISO 639 : ko
            //// ISO 3166 : KR
            //// KOR
            //// KOO
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == KoreanLanguageCode)
            {
                if (IsFontInstalled(KoreanFont))
                {
                    return new Font(KoreanFont, FontSize);
                }
            }

            //// Japanese
            //// ISO 639 : ja
            //// ISO 3166 : JP
            //// JPN

            //// Chinese
            //// ISO 639 : zh
            //// ISO 3166 : CN
            //// CHI
            //// ZHO
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == JapaneseLanguageCode
                || CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == ChineseLanguageCode)
            {
                if (IsFontInstalled(JapaneseChineseFont))
                {
                    return new Font(JapaneseChineseFont, FontSize);
                }
            }

            // Arial is returned without checking that it is installed.
            return new Font(FallbackFont, FontSize);
        }
    }
}
