/*
 * Handler signature for progress events; plain EventArgs carries no progress value itself.
 */
using System;

namespace LorraTec.Utilities
{
    public delegate void ProgressChanged(object sender, EventArgs e);
}
