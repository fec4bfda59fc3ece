/*
 * Defines an attached boolean property for text controls. While it is true, the element's
 * PreviewKeyDown is hooked so that Enter pushes the control's text into its bound source and
 * Escape reloads the text from that source. TextBox and ComboBox text bindings are handled, and
 * any other element type throws once Enter or Escape is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Fenvaza.Simulator
{
    public static class TextBoxBindingBehavior
    {
        /// <summary>
        /// Defaults to false; the change callback attaches or detaches the key handler whenever the
        /// value changes.
        /// </summary>
        public static readonly DependencyProperty IsUpdateSourceOnEnterEnabled =
            DependencyProperty.RegisterAttached(
            "IsUpdateSourceOnEnterEnabled",
            typeof(bool),
            typeof(TextBoxBindingBehavior),
            new UIPropertyMetadata(false, OnIsUpdateSourceOnEnterEnabled));

        public static bool GetIsUpdateSourceOnEnterEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsUpdateSourceOnEnterEnabled);
        }

        public static void SetIsUpdateSourceOnEnterEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsUpdateSourceOnEnterEnabled, value);
        }

        /// <summary>
        /// The callback fires only on an actual value change, so setting true twice does not add
        /// the handler twice; elements that are not a FrameworkElement are ignored.
        /// </summary>
        private static void OnIsUpdateSourceOnEnterEnabled(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = sender as FrameworkElement;

            if (element != null)
            {
                var isEnabled = (bool)e.NewValue;

                if (isEnabled)
                {
                    element.PreviewKeyDown += textBox_PreviewKeyDown;
                }
                else
                {
                    element.PreviewKeyDown -= textBox_PreviewKeyDown;
                }
            }
        }

        /// <summary>
        /// The event is not marked handled, so Enter and Escape still reach the control afterwards.
        /// </summary>
        private static void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Null when the Text property has no binding, in which case the key does nothing.
                var bindingExpression = GetBindingExpression(sender);

                if (bindingExpression != null)
                {
                    bindingExpression.UpdateSource();
                }
            }
            else if (e.Key == Key.Escape)
            {
                var bindingExpression = GetBindingExpression(sender);

                if (bindingExpression != null)
                {
                    // Rewrites the text from the bound source, discarding edits not yet pushed.
                    bindingExpression.UpdateTarget();
                }
            }
        }

        /// <summary>
        /// Any element type other than TextBox or ComboBox throws ArgumentException, but only on
        /// Enter or Escape; other keys never reach this method.
        /// </summary>
        private static BindingExpression GetBindingExpression(object sender)
        {
            BindingExpression bindingExpression;
            if (sender is TextBox textBox)
            {
                bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
            }
            else if (sender is ComboBox comboBox)
            {
                bindingExpression = comboBox.GetBindingExpression(ComboBox.TextProperty);
            }
            else
            {
                throw new ArgumentException("Unknown control type linked to textBox_KeyDown");
            }

            return bindingExpression;
        }
    }
}
