/*
 * Holds the bindable state of one tab drawn as a button: its two image names, title, selection
 * flag and the command it runs. Each setter goes through Prism's SetProperty, which stores the
 * value and raises PropertyChanged only when the value differs, so a bound view refreshes only on
 * a real change.
 */
using System.Windows.Input;
using Prism.Mvvm;

namespace TelnoZa.Models.Controls
{
    public class ButtonTabItem : BindableBase
    {
        private string _image;
        private string _selectedImage;
        private ICommand _command;
        private bool _isSelected;
        private string _title;

        public string Image
        {
            get { return _image; }
            set { SetProperty(ref _image, value); }
        }

        public string SelectedImage
        {
            get { return _selectedImage; }
            set { SetProperty(ref _selectedImage, value); }
        }

        public ICommand Command
        {
            get { return _command; }
            set { SetProperty(ref _command, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
    }
}
