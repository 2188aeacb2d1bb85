// Stands in for Silverlight's bridge to the hosting browser page; the browser itself is not rebuilt.
namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlDocument Document { get; } = new HtmlDocument();
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public class HtmlDocument
    {
        // The page's address, a setting that points at this machine unless SILVERLIGHT_PAGE_URI names another
        public Uri DocumentUri { get; } = new Uri(Environment.GetEnvironmentVariable("SILVERLIGHT_PAGE_URI") ?? "http://localhost/SilverCircus.html");
    }

    public class HtmlWindow
    {
        // No script engine: the script goes to standard error
        public object Eval(string code)
        {
            Console.Error.WriteLine(code);
            return null;
        }
    }
}
