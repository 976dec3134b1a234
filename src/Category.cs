/*
 * A category pairs an Id, written to front matter, with a display Name.
 */
namespace BestiaireAddin
{
    public class Category
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Category(){ }
        public Category(string id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
