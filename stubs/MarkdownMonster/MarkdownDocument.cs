// Stand-in for the host editor's open document, which can't be had here.
namespace MarkdownMonster
{
    public class MarkdownDocument
    {
        public string Filename { get; set; } = "untitled";
        public string CurrentText { get; set; } = string.Empty;
        public int Caret { get; set; }
    }
}
