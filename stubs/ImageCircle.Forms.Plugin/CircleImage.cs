// Stand-in for ImageCircle.Forms.Plugin: a round image is drawn by its renderer, so here it is a plain Image.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}
