/*
 * Layout for printable lists: all on one line, or one item per line.
 */
namespace Extensions.Printables
{
    public enum PrintDir
    {
        Horizontal,
        Vertical
    }
}
