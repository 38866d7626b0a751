namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf
{
    using System.Threading.Tasks;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Threading;

    /// <summary>
    /// PdfCreatorService creates and saves a PDF document
    /// </summary>
    internal class PdfCreatorService : IPdfCreatorService
    {
        /// <summary>
        /// Save a <see cref="PdfDocument"/> as a PDF
        /// </summary>
        /// <param name="pdfDocument">The document</param>
        /// <param name="filePath">File path to save to</param>
        /// <returns>Task</returns>
        /// <exception cref="PdfException">Could not save pdf document</exception>
        public Task SavePdfDocumentAsync(PdfDocument pdfDocument, string filePath)
        {
            return RenderAndSaveDocumentAsync(pdfDocument, filePath);
        }

        private static Task RenderAndSaveDocumentAsync(PdfDocument document, string filePath)
        {
            // Rendering and saving run off the calling thread. The argument true asks MigraDoc to
            // render text with Unicode encoding.
            return LongRunningTask.Run(
                () =>
                {
                    var renderer = new MigraDocCore.Rendering.PdfDocumentRenderer(true)
                    {
                        Document = document.ConvertToDocument()
                    };
                    // RenderDocument must run first, because renderer.PdfDocument only holds pages
                    // after rendering.
                    renderer.RenderDocument();
                    renderer.PdfDocument.Save(filePath);
                });
        }
    }
}
