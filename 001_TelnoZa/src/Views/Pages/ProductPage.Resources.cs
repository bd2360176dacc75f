/*
 * Looks up a resource key for ProductPage, checking the page's own resources before the
 * application-wide ones, and throws when neither holds it.
 */
#pragma warning disable 1591

namespace TelnoZa.Views.Pages {
    using System.Collections.Generic;
    using Xamarin.Forms;
    
    
    public partial class ProductPage : global::Xamarin.Forms.ContentPage {
        
        private object FindStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            // Reached only on a page miss, so a page entry shadows an application entry with the
            // same key.
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            // A missing key raises an exception instead of returning null.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}

#pragma warning restore 1591
