// Stand-in for DinkToPdf, run by wkhtmltopdf.
using System.Diagnostics;
using System.Text;

namespace DinkToPdf.Contracts
{
    public interface IConverter { byte[] Convert(HtmlToPdfDocument document); }
}

namespace DinkToPdf
{
    public enum ColorMode { Color }
    public enum Orientation { Landscape }
    public enum PaperKind { A4Plus }

    public class GlobalSettings
    {
        public ColorMode? ColorMode { get; set; }
        public Orientation? Orientation { get; set; }
        public PaperKind? PaperSize { get; set; }
    }

    public class WebSettings { public string DefaultEncoding { get; set; } }

    public class LoadSettings { public bool BlockLocalFileAccess { get; set; } }

    public class ObjectSettings
    {
        public string HtmlContent { get; set; }
        public WebSettings WebSettings { get; } = new();
        public LoadSettings LoadSettings { get; } = new();
    }

    public class HtmlToPdfDocument
    {
        public GlobalSettings GlobalSettings { get; } = new();
        public List<ObjectSettings> Objects { get; } = new();
    }

    public class PdfTools
    {
        internal byte[] Convert(HtmlToPdfDocument document)
        {
            // Unlike DinkToPdf, which converts every object through the native wkhtmltox library,
            // this stub takes exactly one object (Single throws otherwise) and pipes it through
            // the wkhtmltopdf program.
            var page = document.Objects.Single();
            string[] size = document.GlobalSettings.PaperSize == PaperKind.A4Plus ? ["--page-width", "210mm", "--page-height", "330mm"] : [];
            using var process = Process.Start(new ProcessStartInfo("wkhtmltopdf", ["-q", "--encoding", page.WebSettings.DefaultEncoding, "-O", document.GlobalSettings.Orientation.ToString(),
                page.LoadSettings.BlockLocalFileAccess ? "--disable-local-file-access" : "--enable-local-file-access", .. size, "-", "-"]) { RedirectStandardInput = true, RedirectStandardOutput = true });
            process.StandardInput.BaseStream.Write(Encoding.GetEncoding(page.WebSettings.DefaultEncoding).GetBytes(page.HtmlContent));
            process.StandardInput.Close();
            var pdf = new MemoryStream();
            process.StandardOutput.BaseStream.CopyTo(pdf);
            return pdf.ToArray();
        }
    }

    public class SynchronizedConverter(PdfTools tools) : Contracts.IConverter
    {
        public byte[] Convert(HtmlToPdfDocument document)
        {
            lock (tools) return tools.Convert(document);
        }
    }
}
