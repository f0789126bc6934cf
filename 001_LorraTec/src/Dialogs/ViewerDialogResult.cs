/*
 * Names the three outcomes a viewer dialog can return to its caller.
 */
namespace LorraTec.Dialogs
{
    public enum ViewerDialogResult { OpenUnicode, Download, Close }
}
