/*
 * Text paragraph of a cashback page block, carrying the text, its color, font size and margin.
 * Each setter raises a change notification through Prism's SetProperty.
 */
using System;
using Prism.Mvvm;
using Xamarin.Forms;

namespace TelnoZa.Models
{
    public class CashbackPageItemLabel : BindableBase, ICashbackPageItemParagraph
    {
        #region Private variables

        private string _text;
        /// <summary>
        /// The color is stored as a string, not as a Xamarin.Forms Color.
        /// </summary>
        private string _textColor;
        private double _fontSize;
        private Thickness _margin;

        #endregion //Private variables


        #region ICashbackPageItemParagraph implementation

        /// <summary>
        /// Fixed to Text so consumers can tell this apart from image paragraphs.
        /// </summary>
        public CashbackPageItemParagraphType Type => CashbackPageItemParagraphType.Text;
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public string TextColor
        {
            get => _textColor;
            set => SetProperty(ref _textColor, value);
        }

        public double FontSize
        {
            get => _fontSize;
            set => SetProperty(ref _fontSize, value);
        }

        public Thickness Margin
        {
            get => _margin;
            set => SetProperty(ref _margin, value);
        }

        #endregion //ICashbackPageItemParagraph implementation
    }
}
