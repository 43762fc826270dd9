/*
 * Starts the MVC site. One StoredProcedures built from the StoredProc connection string is shared
 * as a singleton by the controllers, DdlProvider and SupplierDomain. Static files come from
 * wwwroot and, under /lib, from node_modules, and requests go to the default controller route. The
 * empty partial Program lets the tests' WebApplicationFactory<Program> name this entry point.
 */
using Microsoft.Extensions.FileProviders;
using StoredProcApi.Data;
using StoredProcApi.Domain;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllersWithViews()
    .AddJsonOptions(options => options.JsonSerializerOptions.PropertyNamingPolicy = null);
builder.Services.AddSingleton(new StoredProcedures(builder.Configuration.GetConnectionString("StoredProc")));
builder.Services.AddSingleton<DdlProvider>();

var app = builder.Build();

// Set once after the build and before Run, so it is in place before the first request.
SupplierDomain.Procedures = app.Services.GetRequiredService<StoredProcedures>();

app.UseStaticFiles();
// jQuery, jQuery UI's theme and jqGrid, as npm installed them.
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/lib"
});
app.UseRouting();
app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");

app.Run();

public partial class Program { }
