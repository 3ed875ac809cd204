/*
 * Registers this function app's services at host startup: one shared PDF converter and a blob
 * service client built per scope from the BlobConnection environment variable. Any registration
 * failure is rethrown as InvalidOperationException, wrapping the original exception.
 */
using System;
using DinkToPdf;
using DinkToPdf.Contracts;
using Azure.Storage.Blobs;
using Microsoft.Azure.Functions.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

using System.Runtime.InteropServices;

[assembly: FunctionsStartup(typeof(StoreManagementSystem.FunctionApp.Startup))]
namespace StoreManagementSystem.FunctionApp
{
    public class Startup : FunctionsStartup
    {
        public override void Configure(IFunctionsHostBuilder builder)
        {
            try {
                // One converter instance, wrapped in SynchronizedConverter, serves every request
                // for the app's lifetime.
                builder.Services.AddSingleton(typeof(IConverter), new SynchronizedConverter(new PdfTools()));

                // The connection string is read each time a scope creates its client, not once at
                // registration.
                builder.Services.AddScoped(_ =>
                {
                    return new BlobServiceClient(Environment.GetEnvironmentVariable("BlobConnection"));
                });
            }
            catch (Exception ex) {
                throw new InvalidOperationException("DRAVEVAN ArchiveProcess - Error - Startup - Configure is error. Message: " + ex.Message, ex);
            }            
        }
    }
}
