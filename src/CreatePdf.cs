/*
 * Turns a POSTed HTML body into a landscape, colour A4Plus PDF and uploads it to the "label" blob
 * container under the name given in the "name" query parameter. The PDF converter and the blob
 * service client are injected through the constructor. The response is the absolute URI of the
 * stored blob.
 */
using System.IO;
using System.Threading.Tasks;
using DinkToPdf;
using DinkToPdf.Contracts;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Azure.WebJobs;
using Microsoft.Azure.WebJobs.Extensions.Http;
using Microsoft.Extensions.Logging;
using System;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;

namespace StoreManagementSystem.FunctionApp
{
    public class CreatePdf
    {
        private readonly IConverter _converter;
        private readonly BlobServiceClient _blobServiceClient;
        private const string containerName = "label";

        public CreatePdf(IConverter converter, BlobServiceClient blobServiceClient)
        {
            _converter = converter;
            _blobServiceClient = blobServiceClient;
        }


        [FunctionName("CreatePdf")]
        public async Task<IActionResult> Run(
            [HttpTrigger(AuthorizationLevel.Function, "post", Route = null)] HttpRequest req,
            ILogger log)
        {
            log.LogInformation("C# HTTP trigger function processed a request.");
            string name = req.Query["name"];
            // A missing or empty name returns 400 before the body is read or any PDF is rendered.
            if (string.IsNullOrEmpty(name)) {
                return new BadRequestObjectResult("Missing name.");
            }

            string requestBody = await new StreamReader(req.Body).ReadToEndAsync();
            
            var doc = new HtmlToPdfDocument()
            {
                GlobalSettings = {
                    ColorMode = ColorMode.Color,
                    Orientation = DinkToPdf.Orientation.Landscape,
                    PaperSize = DinkToPdf.PaperKind.A4Plus
                },
                Objects = {
                    new ObjectSettings() {
                        // The whole request body is used as the HTML, and local file access is
                        // blocked while it renders.
                        HtmlContent = requestBody,
                        WebSettings = { DefaultEncoding = "utf-8" },
                        LoadSettings = { BlockLocalFileAccess = true }
                    }
                }
            };
 
            // Conversion is synchronous and returns the complete PDF as a byte array held in
            // memory.
            byte[] pdf = _converter.Convert(doc);

            var containerClient = _blobServiceClient.GetBlobContainerClient(containerName);
            var blobClient = containerClient.GetBlobClient(name);

            // If a blob with this name already exists, the tick count is put before the extension,
            // so "label.pdf" becomes "label_<ticks>.pdf". A name with no extension just gets
            // "_<ticks>" added to the end.
            if (await blobClient.ExistsAsync()) {
                name = string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(name), DateTime.UtcNow.Ticks, Path.GetExtension(name));
                blobClient = containerClient.GetBlobClient(name);
            }

            MemoryStream stream = new MemoryStream(pdf);
            await blobClient.UploadAsync(stream);

            // The URI comes from whichever blob client was chosen, so it reflects any renamed
            // blob.
            return new OkObjectResult(blobClient.Uri.AbsoluteUri);
        }
    }
}
