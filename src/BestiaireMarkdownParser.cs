/*
 * Renders the editor preview with Markdig after replacing each Liquid site.url tag with the local
 * site path, so links like {{ site.url }}/assets/x.png point at files on disk.
 */
using MarkdownMonster;
using System.Text.RegularExpressions;

namespace BestiaireAddin
{
    public class BestiaireMarkdownParser : MarkdownParserMarkdig
    {
        private string _basePath;
        public BestiaireMarkdownParser(string basePath, bool pragmaLines = false, bool forceLoad = false) : base(pragmaLines, forceLoad)
        {
            _basePath = basePath;
        }

        public override string Parse(string markdown)
        {
            markdown = Regex.Replace(markdown, "{{ +site.url +}}", _basePath);
            return base.Parse(markdown);
        }
    }
}
