using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelnoZa.Extentions
{
    /// <summary>
    /// {ext:Translate Key}: the LocalizationResource text of the key in the current culture, or the key itself when there is none.
    /// The service provider is not used, so C# may call ProvideValue(null).
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider) =>
            Text.GetLocalizationByKey(Text ?? string.Empty);
    }
}
