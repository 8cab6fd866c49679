/*
 * Filters keyboard and clipboard input for numeric text boxes and provides raw pointer helpers. A
 * key handler asks Windows which character the pressed key would type and swallows the key unless
 * that character is a digit or a control character. Each call also registers a pasting handler on
 * the sender, which truncates and regex-filters pasted text. IsValidPartialNumber checks a whole
 * string against a digit limit and where dashes may appear.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Text;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Every pointer passed to these methods must address at least sizeof(T) bytes that can be read or
/// written; nothing here checks this.
/// </summary>
static class MemoryAccess
{
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	[InlineHint]
	public unsafe static T ReadPointer<T>(void* source) where T : unmanaged
	{
		return *(T*)source;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	[InlineHint]
	public unsafe static T ReadPointerCopy<T>(void* source) where T : unmanaged
	{
		return *(T*)source;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	[InlineHint]
	public static unsafe void WritePointer<T>(void* dst, T s) where T : unmanaged => *(T*)dst = s;

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	[InlineHint]
	public static unsafe void WritePointerCopy<T>(void* dst, T s) where T : unmanaged => *(T*)dst = s;

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	[InlineHint]
	public unsafe static void WriteFromRef<T>(void* dst, ref T source) where T : unmanaged
	{
		*(T*)dst = source;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	[InlineHint]
	public unsafe static void ReadIntoRef<T>(ref T dst, void* source) where T : unmanaged
	{
		dst = *(T*)source;
	}

	/// <summary>
	/// This is a plain reference cast: a null obj returns null, and an object of another type
	/// throws InvalidCastException.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	[InlineHint]
	public static T CastToClass<T>(object obj) where T : class
	{
		return (T)obj;
	}
}

/// <summary>
/// Marks the MemoryAccess helpers as meant to be inlined; it carries no data.
/// </summary>
sealed class InlineHintAttribute : Attribute
{
}

public sealed partial class TextInputFilter
{
	[DllImport("user32.dll")]
	private static extern int ToUnicode(uint virtualKeyCode, uint scanCode, byte[] keyboardState, [Out, MarshalAs(UnmanagedType.LPWStr)]StringBuilder receivingBuffer, int bufferSize, uint flags);

	[DllImport("user32.dll")]
	private static extern bool GetKeyboardState(byte[] keyboardState);

	[DllImport("user32.dll")]
	private static extern uint MapVirtualKey(uint uCode, VirtualKeyMapType uMapType);

	/// <summary>
	/// The uMapType argument of MapVirtualKey, a Win32 UINT; GetCharFromKey passes 0.
	/// </summary>
	private enum VirtualKeyMapType : uint
	{
	}

	/// <summary>
	/// Uses the current keyboard state, so modifiers count: Shift+2 on a US layout yields '@'
	/// rather than '2'.
	/// </summary>
	private static char GetCharFromKey(System.Windows.Input.Key key)
	{
		char ch = ' ';

		int virtualKey = KeyInterop.VirtualKeyFromKey(key);

		byte[] keyboardState = new byte[256];
		GetKeyboardState(keyboardState);

		uint scanCode = MapVirtualKey((uint)virtualKey, 0);
		StringBuilder stringBuilder = new StringBuilder(2);

		// ToUnicode returns -1 for a dead key, 0 when no character is produced, and otherwise the
		// number of characters. Only the first character is kept, and the -1 and 0 cases leave the
		// space default.
		int result = ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
		switch (result)
		{
			case -1:
				break;
			case 0:
				break;
			case 1:
				ch = stringBuilder[0];
				break;
			default:
				ch = stringBuilder[0];
				break;
		}

		return ch;
	}

	private static void HundredMbCheckPasteEventHandler(object sender, DataObjectPastingEventArgs e)
	{
		bool textIsValid = e.DataObject.GetDataPresent(typeof(String)) && sender is TextBox;

		if (textIsValid)
		{
			string result = e.DataObject.GetData(typeof(string)) as string;

			// Keeps at most 11 characters, so a 15-character paste is cut to its first 11 before
			// filtering.
			result = result.Substring(0, result.Length > 11 ? 11 : result.Length);

			// The first pattern skips the first character, and an empty paste has none to skip; the
			// second pattern then runs over the whole result.
			if (result.Length > 0)
				result = result.Substring(0, 1) + Regex.Replace(result.Substring(1), StringLookup.gg(30590109), string.Empty);
			result = Regex.Replace(result, StringLookup.gg(30590127), string.Empty);

			DataObject dataObject = new DataObject();
			dataObject.SetData(DataFormats.Text, result);

			e.DataObject = dataObject;

			e.Handled = true;
		}
		else
			e.CancelCommand();
	}

	private static void PercentsCheckPasteEventHandler(object sender, DataObjectPastingEventArgs e)
	{
		bool textIsValid = e.DataObject.GetDataPresent(typeof(String)) && sender is TextBox;

		if (textIsValid)
		{
			string result = e.DataObject.GetData(typeof(string)) as string;

			// Caps the paste at 10 characters and applies a single pattern to all of them.
			result = result.Substring(0, result.Length > 10 ? 10 : result.Length);

			result = Regex.Replace(result, StringLookup.gg(30590109), string.Empty);

			DataObject dataObject = new DataObject();
			dataObject.SetData(DataFormats.Text, result);

			e.DataObject = dataObject;

			e.Handled = true;
		}
		else
			e.CancelCommand();
	}
	
	public static void AttachTextPasteFilter(object sender, KeyEventArgs e)
	{
		// Removing first keeps one handler per box however many keys are pressed.
		DataObject.RemovePastingHandler((DependencyObject)sender, new DataObjectPastingEventHandler(HundredMbCheckPasteEventHandler));
		DataObject.AddPastingHandler((DependencyObject)sender, new DataObjectPastingEventHandler(HundredMbCheckPasteEventHandler));

		// A key that produces no character keeps the space default, which is neither a control
		// character nor a digit, so it is swallowed just as letters are.
		bool numberIsInvalid = (!Char.IsControl(GetCharFromKey(e.Key)) && !Char.IsDigit(GetCharFromKey(e.Key)));

		if (numberIsInvalid)
			e.Handled = true;
	}

	public static void AttachDigitPasteFilter(object sender, KeyEventArgs e)
	{
		DataObject.RemovePastingHandler((DependencyObject)sender, new DataObjectPastingEventHandler(PercentsCheckPasteEventHandler));
		DataObject.AddPastingHandler((DependencyObject)sender, new DataObjectPastingEventHandler(PercentsCheckPasteEventHandler));

		bool numberIsInvalid = (!Char.IsControl(GetCharFromKey(e.Key)) && !Char.IsDigit(GetCharFromKey(e.Key)));

		if (numberIsInvalid)
			e.Handled = true;
	}

	/// <summary>
	/// Empty input, any letter, or more than 10 digits gives false. A dash is accepted only as one
	/// leading '-' when isNegAllowed is true. Other symbols are not checked, so "-" alone and "1.5"
	/// pass while "1-2" fails. str must not be null.
	/// </summary>
	public static bool IsValidPartialNumber(string str, bool isNegAllowed)
	{
		if (str.Length > 0 && str != string.Empty)
		{
			List<char> cList = str.ToList();

			if (cList.Count(c => Char.IsLetter(c)) == 0)
			{
				int dashCount = cList.Count(c => c == '-');
				int digitCount = cList.Count(c => Char.IsDigit(c));

				if (digitCount > 10)
					return false;
				else
					if (isNegAllowed)
						if (dashCount == 0) return true;
						else if (dashCount == 1 && cList[0] == '-') return true;
						else return false;
					else
						if (dashCount == 0) return true; else return false;
			}
			else
				return false;
		}
		return false;
	}
}
