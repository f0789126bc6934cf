/*
 * Tells a clipboard operation whether the source is kept (Copy) or removed (Cut).
 */
namespace LorraTec.Enums
{
    public enum ClipboardAction { Copy, Cut }
}
