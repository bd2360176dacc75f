/*
 * Describes a product picture or video: its image, thumbnail and zoom links, plus a list of
 * alternative sources, each flagged as video or not.
 */
using System.Collections.Generic;

namespace TelnoZa.Models
{
    public class Media
    {
        public string ImageSource { get; set; }

        public string ThumbnailSource { get; set; }

        public string ZoomX2 { get; set; }

        public bool IsVideo { get; set; }

        public List<MediaSource> Sources { get; set; }
    }

    public class MediaSource
    {
        public bool IsVideo { get; set; }

        public string Uri { get; set; }
    }
}
