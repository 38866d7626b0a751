/*
 * Saves a PdfDocument to the given file path, asynchronously.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf
{
    using System.Threading.Tasks;

    using MigraDocCore.DocumentObjectModel;

    internal interface IPdfCreatorService
    {
        Task SavePdfDocumentAsync(PdfDocument pdfDocument, string filePath);
    }
}
