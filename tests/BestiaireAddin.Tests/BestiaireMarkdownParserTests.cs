using Xunit;

namespace BestiaireAddin.Tests
{
    public class BestiaireMarkdownParserTests
    {
        [Fact]
        public void SiteUrlPointsAtTheCheckout()
        {
            var parser = new BestiaireMarkdownParser("/home/auteur/bestiaire_reborn");

            // {{ site.url }} must become the checkout path given to the constructor, so assets
            // resolve locally.
            string html = parser.Parse("# Chat\n\n![chat]({{ site.url }}/assets/chat.png)");

            Assert.Equal("<h1 id=\"chat\">Chat</h1>\n<p><img src=\"/home/auteur/bestiaire_reborn/assets/chat.png\" alt=\"chat\" /></p>\n", html);
        }
    }
}
