/*
 * Cart row grid that turns tap events from its child views into bindable commands. Each handler
 * reads the CartItem from the binding context and returns when it is missing. Delete passes the
 * item alone. Colour, size and quantity pass a CollectionItemClickedParameter carrying the tapped
 * view, the item and this row, so the receiver knows both which item was tapped and where the tap
 * came from.
 */
using System.Windows.Input;
using TelnoZa.Models;
using Xamarin.Forms;

namespace TelnoZa.Views.Controls
{
    public class CartItemView: Grid
    {
        public static readonly BindableProperty DeleteCommandProperty = BindableProperty.Create("DeleteCommand", typeof(ICommand), typeof(CartItemView));
        public ICommand DeleteCommand { get { return (ICommand)GetValue(DeleteCommandProperty); } set { SetValue(DeleteCommandProperty, value); } }
        
        public static readonly BindableProperty ColorCommandProperty = BindableProperty.Create("ColorCommand", typeof(ICommand), typeof(CartItemView));
        public ICommand ColorCommand { get { return (ICommand)GetValue(ColorCommandProperty); } set { SetValue(ColorCommandProperty, value); } }
        
        public static readonly BindableProperty SizeCommandProperty = BindableProperty.Create("SizeCommand", typeof(ICommand), typeof(CartItemView));
        public ICommand SizeCommand { get { return (ICommand)GetValue(SizeCommandProperty); } set { SetValue(SizeCommandProperty, value); } }
        
        public static readonly BindableProperty QuantityCommandProperty = BindableProperty.Create("QuantityCommand", typeof(ICommand), typeof(CartItemView));
        public ICommand QuantityCommand { get { return (ICommand)GetValue(QuantityCommandProperty); } set { SetValue(QuantityCommandProperty, value); } }
        

        public void OnDeleteAction(object sender, System.EventArgs e)
        {
            if (!(BindingContext is CartItem cartItem))
            {
                return;
            }
            
            // When no DeleteCommand is bound, the tap is ignored.
            DeleteCommand?.Execute(cartItem);
        }
        
        /// <summary>
        /// Virtual, like the size and quantity handlers, so a derived row can replace the
        /// behaviour.
        /// </summary>
        public virtual void OnColorClicked(object sender, System.EventArgs e)
        {
            if (!(BindingContext is CartItem cartItem))
            {
                return;
            }
            
            // The sender must be a View because it travels in the parameter as Sender; a sender of
            // any other type ends the handler without running the command.
            if (!(sender is View label))
            {
                return;
            }

            ColorCommand.Execute(new CollectionItemClickedParameter<CartItem>(label, cartItem, this));
        }
        
        public virtual void OnSizeClicked(object sender, System.EventArgs e)
        {
            if (!(BindingContext is CartItem cartItem))
            {
                return;
            }
            
            if (!(sender is View label))
            {
                return;
            }

            // Same parameter shape as the colour handler, with SizeCommand as the target.
            SizeCommand.Execute(new CollectionItemClickedParameter<CartItem>(label, cartItem, this));
        }
        
        public virtual void OnQuantityClicked(object sender, System.EventArgs e)
        {
            if (!(BindingContext is CartItem cartItem))
            {
                return;
            }

            if (!(sender is View label))
            {
                return;
            }

            QuantityCommand.Execute(new CollectionItemClickedParameter<CartItem>(label, cartItem, this));
        }
    }
}
