/*
 * A plain record of an identifier, a text and a description, all strings.
 */
namespace DalsaNor.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
