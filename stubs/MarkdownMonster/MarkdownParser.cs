// Stand-in for the host editor's markdown parsers, which can't be had here: the parsing is
// handed on to the Markdig package.
using Markdig;

namespace MarkdownMonster
{
    public interface IMarkdownParser
    {
        string Parse(string markdown);
    }

    public class MarkdownParserMarkdig : IMarkdownParser
    {
        private readonly MarkdownPipeline _pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().Build();

        /// <summary>
        /// pragmaLines and forceLoad tune the editor's preview; they change nothing here.
        /// </summary>
        public MarkdownParserMarkdig(bool pragmaLines = false, bool forceLoad = false)
        {
        }

        public virtual string Parse(string markdown)
        {
            return Markdown.ToHtml(markdown, _pipeline);
        }
    }
}
