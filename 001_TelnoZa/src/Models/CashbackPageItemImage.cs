/*
 * Image paragraph of a cashback page block: a file image with its own margin. It reports Type
 * Image so code working with ICashbackPageItemParagraph can tell it apart from text.
 */
using System;
using Prism.Mvvm;
using Xamarin.Forms;

namespace TelnoZa.Models
{
    public class CashbackPageItemImage : BindableBase, ICashbackPageItemParagraph
    {
        #region Private variables

        private FileImageSource _imageSource;
        private Thickness _margin;

        #endregion //Private variables


        #region ICashbackPageItemParagraph implementation

        /// <summary>
        /// A fixed value that never changes, so it needs no backing field and no notification.
        /// </summary>
        public CashbackPageItemParagraphType Type => CashbackPageItemParagraphType.Image;
        public FileImageSource ImageSource
        {
            get => _imageSource;
            set => SetProperty(ref _imageSource, value);
        }

        public Thickness Margin
        {
            get => _margin;
            set => SetProperty(ref _margin, value);
        }

        #endregion //ICashbackPageItemParagraph implementation
    }
}
