/*
 * Provides an attached NumberType property that limits what can be typed into a TextBox. Setting
 * it to a value other than None turns off the input method for the box and hooks a PreviewKeyDown
 * filter. The filter marks unwanted keys as handled so the TextBox never receives them. In Decimal
 * mode it also allows a single decimal point, but not in an empty box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace NovelQCDetIntrinsicEnergyResolutionActivityNS
{
    /// <summary>
    /// 数值类型
    /// </summary>
    public enum NumberType
    {
        None = 0,
        Num = 1,
        Decimal = 2
    }

    /// <summary>
    /// 附加属性
    /// </summary>
    public class TextBoxHelper
    {
        /// <summary>
        /// Stored as an int with default 0, which is NumberType.None, so values are set as integers
        /// matching NumberType.
        /// </summary>
        public static readonly DependencyProperty NumberTypeProperty = DependencyProperty.RegisterAttached(
            "NumberType", typeof(int), typeof(TextBoxHelper), new FrameworkPropertyMetadata(0, NumberTypePropertyChangedCallback));

        /// <summary>
        /// 附加属性变化时的动作
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void NumberTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback assumes d is a TextBox.
            if (e.NewValue != e.OldValue)
            {
                TextBox origin = d as TextBox;
                InputMethod.SetIsInputMethodEnabled(origin, false);
                int type = (int)e.NewValue;
                // The handler is removed before it may be added, so setting the property again
                // never attaches it twice, and setting None removes it.
                origin.PreviewKeyDown -= NumberTextBox_PreviewKeyDown;
                if (type != (int)NumberType.None)
                {
                    origin.PreviewKeyDown += NumberTextBox_PreviewKeyDown;
                }
            }
        }

        public static int GetNumberType(DependencyObject dpo)
        {
            return (int)dpo.GetValue(NumberTypeProperty);
        }

        public static void SetNumberType(DependencyObject dpo, int value)
        {
            dpo.SetValue(NumberTypeProperty, value);
        }

        private static void NumberTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only navigation, editing and digit keys pass; with Shift held the top-row digit and
            // period keys type symbols such as '!' and '>', so they are stopped then.
            bool bShift = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            bool isNum = (e.Key == Key.Delete || e.Key == Key.Back ||
                  (e.Key >= Key.D0 && e.Key <= Key.D9 && !bShift) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || //是否是数字
                  e.Key == Key.Tab || e.Key == Key.OemBackTab || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down /*不能删除的键值*/
                  );
            // Ctrl+A counts only when Control is the sole modifier held.
            isNum |= e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.A;//Ctrl+A是全选
            TextBox txtBox = sender as TextBox;
            NumberType type = (NumberType)GetNumberType(txtBox);
            if (type == NumberType.Decimal)
            {
                string textboxValue = txtBox.Text;
                // The main-keyboard period counts only without Shift; the numpad decimal key
                // always counts.
                isNum |= ((e.Key == Key.OemPeriod && !bShift) || e.Key == Key.Decimal); // Key.OemPeriod 和Key.Decimal 都是小数点
                if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
                {
                    //如果已经存在小数点，则 再按小数点就返回false
                    if (textboxValue.Contains(".") || string.IsNullOrWhiteSpace(textboxValue))
                    {
                        isNum = false;
                    }

                }
            }

            // Setting Handled stops the key from reaching the TextBox.
            e.Handled = (isNum == false);
        }
    }
}
