// Stand-in for the Azure Functions host.
using Azure.Storage.Blobs;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Azure.Functions.Extensions.DependencyInjection;
using StoreManagementSystem.FunctionApp;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls("http://localhost:7071");
builder.Services.AddMvcCore();
new Startup().Configure(new FunctionsHostBuilder(builder.Services));
var app = builder.Build();
using (var scope = app.Services.CreateScope())
    scope.ServiceProvider.GetRequiredService<BlobServiceClient>().GetBlobContainerClient("label").CreateIfNotExists();
app.MapPost("/api/CreatePdf", async (HttpContext context, ILogger<CreatePdf> logger) =>
{
    var result = await ActivatorUtilities.CreateInstance<CreatePdf>(context.RequestServices).Run(context.Request, logger);
    await result.ExecuteResultAsync(new ActionContext { HttpContext = context });
});
app.Run();

class FunctionsHostBuilder(IServiceCollection services) : IFunctionsHostBuilder
{
    public IServiceCollection Services => services;
}
