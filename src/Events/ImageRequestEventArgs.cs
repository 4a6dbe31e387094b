/*
 * Event arguments pairing an image with an integer index, both exposed as public mutable fields.
 */
using System;
using System.Drawing;

namespace QUADATO.Harness.Common.Events
{
    public class ImageRequestEventArgs : EventArgs
    {
        public Image Image;
        public int Index;

        public ImageRequestEventArgs(Image i, int idx)
        {
            Image = i;
            Index = idx;
        }
    }
}
