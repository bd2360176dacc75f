/*
 * One block of the cashback page: an outer Margin plus an ordered list of paragraphs, such as the
 * image and label items, told apart by their Type. Replacing the list notifies bindings, but
 * adding to it or removing from it does not.
 */
using System.Collections.Generic;
using Prism.Mvvm;
using Xamarin.Forms;

namespace TelnoZa.Models
{
    public class CashbackPageItem : BindableBase
    {
        #region Private variables

        private Thickness _margin;
        private List<ICashbackPageItemParagraph> _paragraphs;

        #endregion //Private variables


        #region Public properties

        public Thickness Margin
        {
            get => _margin;
            set => SetProperty(ref _margin, value);
        }

        public List<ICashbackPageItemParagraph> Paragraphs
        {
            get => _paragraphs;
            set => SetProperty(ref _paragraphs, value);
        }

        #endregion //Public properties
    }
}
