/*
 * Starts the host in memory, posts HTML twice under one new name and once with no name, then
 * checks the 400, both returned URLs and that the second stored blob begins as a PDF.
 */
using Azure.Storage.Blobs;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

public class CreatePdfTests
{
    [Fact]
    public async Task StoresThePdfUnderTheNameThenATimestampedOne()
    {
        using var factory = new WebApplicationFactory<Program>();
        var client = factory.CreateClient();
        // A fresh name means the first post finds no existing blob and keeps the exact name.
        var name = Guid.NewGuid().ToString("N");
        var path = $"/api/CreatePdf?name={name}.pdf";
        var first = await client.PostAsync(path, new StringContent("<h1>A</h1>"));
        var second = await client.PostAsync(path, new StringContent("<h1>B</h1>"));
        Assert.Equal(400, (int)(await client.PostAsync("/api/CreatePdf", null)).StatusCode);

        Assert.EndsWith($"/label/{name}.pdf", await first.Content.ReadAsStringAsync());
        var url = await second.Content.ReadAsStringAsync();
        // The repeat post must not overwrite the first blob, so it gets an underscore and digits
        // before .pdf.
        Assert.Matches($"/label/{name}_\\d+\\.pdf$", url);
        using var scope = factory.Services.CreateScope();
        var blob = scope.ServiceProvider.GetRequiredService<BlobServiceClient>().GetBlobContainerClient("label").GetBlobClient(url.Split('/')[^1]);
        Assert.StartsWith("%PDF", (await blob.DownloadContentAsync()).Value.Content.ToString());
    }
}
