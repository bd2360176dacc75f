/*
 * Wraps a file path. Each read of Source builds a new ImageSource from that path.
 */
using Xamarin.Forms;

namespace TelnoZa.Models.Views
{
    public class FileImage
    {
        public string Path { get; }

        public ImageSource Source => ImageSource.FromFile(Path);

        public FileImage(string path) => Path = path;
    }
}
