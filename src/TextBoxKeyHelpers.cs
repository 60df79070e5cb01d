/*
 * Helpers for WinForms text boxes: the two Hook methods attach shared static handlers, one
 * selecting all text on Ctrl+A and one dropping typed characters that are neither digits nor
 * control characters. The remaining predicates report an Enter or Tab press made with no Alt,
 * Shift or Control held.
 */
using System.Windows.Forms;

/// <summary>
/// 文本框按键辅助方法
/// </summary>
internal static class TextBoxKeyHelpers
{
	/// <summary>
	/// 为文本框挂接Ctrl+A全选
	/// </summary>
	internal static void HookKeyDown(TextBox textBox)
	{
		textBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);
	}

	/// <summary>
	/// 是否为数字或控制字符
	/// </summary>
	internal static bool IsDigitOrControl(char ch)
	{
		// char.IsDigit accepts any Unicode decimal digit, not only 0-9.
		return char.IsDigit(ch) || char.IsControl(ch);
	}

	/// <summary>
	/// 是否为不带修饰键的回车
	/// </summary>
	internal static bool IsPlainEnter(KeyEventArgs e)
	{
		// Any held modifier gives false, so Shift+Enter or Ctrl+Enter does not count.
		if (e.Alt || e.Shift || e.Control)
		{
			return false;
		}
		return e.KeyCode == Keys.Return;
	}

	/// <summary>
	/// 是否为不带修饰键的Tab
	/// </summary>
	internal static bool IsPlainTab(KeyEventArgs e)
	{
		if (e.Alt || e.Shift || e.Control)
		{
			return false;
		}
		return e.KeyCode == Keys.Tab;
	}

	/// <summary>
	/// 是否为不带修饰键的Tab(预处理)
	/// </summary>
	internal static bool IsPlainTabPreview(PreviewKeyDownEventArgs e)
	{
		if (e.Alt || e.Shift || e.Control)
		{
			return false;
		}
		return e.KeyCode == Keys.Tab;
	}

	/// <summary>
	/// 为文本框挂接只允许输入数字
	/// </summary>
	internal static void HookKeyPress(TextBox textBox)
	{
		textBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
	}

	private static void TextBox_KeyPress(object sender, KeyPressEventArgs e)
	{
		if (!IsDigitOrControl(e.KeyChar))
		{
			// Setting Handled stops the character reaching the box; control characters such as
			// Backspace pass, so editing keys still work.
			e.Handled = true;
		}
	}

	private static void TextBox_KeyDown(object sender, KeyEventArgs e)
	{
		TextBox textBox = sender as TextBox;
		// If the handler is attached to something other than a TextBox, the key is ignored.
		if (textBox == null)
		{
			return;
		}
		if (e.Control && e.KeyCode == Keys.A)
		{
			textBox.SelectAll();
		}
	}
}
