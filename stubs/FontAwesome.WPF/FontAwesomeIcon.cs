// Stand-in for the FontAwesome.WPF library, which is not served here: only the icons that the
// add-in's menu items name.
namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        Plus,
        Pencil,
        Eye,
        CloudUpload,
        QuoteLeft,
        Code,
        FileImageOutline,
        Music
    }
}
