/*
 * Bindable wishlist entry read from JSON, where the product arrives as a Hydra id string.
 * OnPropertyChanged fills ProductId from that id when ProductHydraId is set and ProductId is still
 * blank. It also raises NotSingleColor whenever Colors changes, so bindings on the color picker
 * stay current.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Prism.Mvvm;
using TelnoZa.Extentions;

namespace TelnoZa.Models
{
    public class WishlistItem : BindableBase
    {
        private string _id;
        private string _productHydraId;
        private Product _product;
        private string _productId;
        private List<Product> _colors;

        [JsonProperty("id")]
        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        [JsonProperty("product")]
        public string ProductHydraId
        {
            get => _productHydraId;
            set => SetProperty(ref _productHydraId, value);
        }

        public Product Product
        {
            get => _product;
            set => SetProperty(ref _product, value);
        }

        public string ProductId
        {
            get => _productId;
            set => SetProperty(ref _productId, value);
        }

        public List<Product> Colors
        {
            get => _colors;
            set => SetProperty(ref _colors, value);
        }

        /// <summary>
        /// True only when Colors holds at least two products. A null list, an empty list or a
        /// single entry gives false.
        /// </summary>
        public bool NotSingleColor => Colors?.Any() == true && Colors.Count > 1;

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            switch (args.PropertyName)
            {
                case nameof(ProductHydraId):
                    // A ProductId that already has a value is kept, so later changes to
                    // ProductHydraId don't overwrite it.
                    if (ProductId.IsNullOrWhiteSpace())
                        ProductId = ProductHydraId.GetIdFromHydra();
                    break;

                case nameof(Colors):
                    // NotSingleColor has no backing field, so bindings learn of its change only
                    // through this call.
                    RaisePropertyChanged(nameof(NotSingleColor));
                    break;

                default:
                    break;
            }
        }
    }
}
