/*
 * Describes one catalog category read from JSON, along with its place in a tree. Parent comes from
 * the payload, while Children and IsSelected are app-side state that serialization skips. Most
 * properties raise change notifications through SetProperty; Icon is a plain auto-property and
 * does not.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelnoZa.Models
{
    public class Category : BaseModel
    {
        private string _hydraId;
        private string _name;
        private int _level;
        private int _position;
        private bool _enabled;
        private Category _parent;
        private List<Category> _children;
        private string _routeCode;
        private string _slug;
        private string _archetype;
        private string _content;
        private bool _isSelected;
        private string _url;

        [JsonProperty("@id")]
        public string HydraId
        {
            get => _hydraId;
            set => SetProperty(ref _hydraId, value);
        }

        [JsonProperty("name")]
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        [JsonProperty("level")]
        public int Level
        {
            get => _level;
            set => SetProperty(ref _level, value);
        }

        [JsonProperty("position")]
        public int Position
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        [JsonProperty("enabled")]
        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        /// <summary>
        /// Read from the payload as a nested Category object, so each level of ancestry is its own
        /// instance.
        /// </summary>
        [JsonProperty("parent")]
        public Category Parent
        {
            get => _parent;
            set => SetProperty(ref _parent, value);
        }

        /// <summary>
        /// Not read from JSON, so it stays null after deserialization until the app assigns it.
        /// Nothing in this class keeps it in step with Parent.
        /// </summary>
        [JsonIgnore]
        public List<Category> Children
        {
            get => _children;
            set => SetProperty(ref _children, value);
        }

        [JsonProperty("routeCode")]
        public string RouteCode
        {
            get => _routeCode;
            set => SetProperty(ref _routeCode, value);
        }

        [JsonProperty("slug")]
        public string Slug
        {
            get => _slug;
            set => SetProperty(ref _slug, value);
        }
        [JsonProperty("archetype")]
        public string Archetype
        {
            get => _archetype;
            set => SetProperty(ref _archetype, value);
        }

        /// <summary>
        /// An auto-property, so changing Icon after binding does not update views.
        /// </summary>
        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("content")]
        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        /// <summary>
        /// UI selection flag, ignored by JSON, so it neither comes from the server nor goes back to
        /// it.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        [JsonProperty("url")]
        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }
    }
}
