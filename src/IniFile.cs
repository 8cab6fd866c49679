/*
 * IniFile reads and writes an INI-style file through the ANSI Win32 profile functions, always
 * against the path held in filePath. Each overload without a section name reads the stored section
 * through GetSection, so SetSection must be called before those overloads are used. ReadInt calls
 * the integer API directly. Long, byte and bool reads go through ReadString and then parse its
 * text. Every typed Write turns its value into text and passes it to Write(section, key, string).
 */
using System.Runtime.InteropServices;
using System.Text;
using System;
using System.Collections;

internal sealed class IniFile
{
	/// <summary>
	/// The "A" entry points together with CharSet.Ansi mean strings are marshalled in the system
	/// ANSI code page.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "GetPrivateProfileIntA")]
	private static extern int GetPrivateProfileInt(System.String section, System.String key, int defaultValue, System.String filePath);
	[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "WritePrivateProfileStringA")]
	private static extern int WritePrivateProfileString(System.String section, System.String key, System.String value, System.String filePath);
	[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "GetPrivateProfileStringA")]
	private static extern int GetPrivateProfileString(System.String section, System.String key, System.String defaultValue, System.Text.StringBuilder buffer, int size, System.String filePath);
	[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "GetPrivateProfileSectionNamesA")]
	private static extern int GetPrivateProfileSectionNames(System.Byte[] buffer, int size, System.String filePath);
	[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "WritePrivateProfileSectionA")]
	private static extern int WritePrivateProfileSection(System.String section, System.String data, System.String filePath);

	private System.String filePath;
	/// <summary>
	/// This is the default section for the overloads that take no section name; it stays null until
	/// SetSection is called.
	/// </summary>
	private System.String section;

	public IniFile(System.String path)
	{
		SetFilePath(path);
	}

	public System.String GetFilePath()
	{
		return filePath;
	}

	public void SetFilePath(System.String path)
	{
		filePath = path;
	}

	public System.String GetSection()
	{
		return section;
	}

	public void SetSection(System.String name)
	{
		section = name;
	}

	/// <summary>
	/// When the key is missing, the API itself returns defaultValue; no .NET parsing takes place
	/// here.
	/// </summary>
	public int ReadInt(System.String sectionName, System.String key, int defaultValue)
	{
		return GetPrivateProfileInt(sectionName, key, defaultValue, GetFilePath());
	}

	public int ReadInt(System.String sectionName, System.String key)
	{
		return ReadInt(sectionName, key, 0);
	}

	public int ReadInt(System.String key, int defaultValue)
	{
		return ReadInt(GetSection(), key, defaultValue);
	}

	public int ReadInt(System.String key)
	{
		return ReadInt(key, 0);
	}

	/// <summary>
	/// The buffer holds 32768 characters, so longer values are cut short by the API. The returned
	/// character count is ignored, and the result is whatever the buffer holds, or defaultValue
	/// when the key is missing.
	/// </summary>
	public System.String ReadString(System.String sectionName, System.String key, System.String defaultValue)
	{
		System.Text.StringBuilder buffer = new System.Text.StringBuilder(32768);
		GetPrivateProfileString(sectionName, key, defaultValue, buffer, 32768, GetFilePath());
		return buffer.ToString();
	}

	public System.String ReadString(System.String sectionName, System.String key)
	{
		return ReadString(sectionName, key, System.String.Empty);
	}

	public System.String ReadString(System.String key)
	{
		return ReadString(GetSection(), key);
	}

	/// <summary>
	/// The default goes in as text and is parsed back: 0L becomes "0", which parses to 0. A key
	/// that is present but not numeric makes Int64.Parse throw, because the default is used only
	/// when the key is absent.
	/// </summary>
	public System.Int64 ReadLong(System.String sectionName, System.String key, System.Int64 defaultValue)
	{
		return System.Int64.Parse(ReadString(sectionName, key, defaultValue.ToString()));
	}

	public System.Int64 ReadLong(System.String sectionName, System.String key)
	{
		return ReadLong(sectionName, key, 0L);
	}

	public System.Int64 ReadLong(System.String key, System.Int64 defaultValue)
	{
		return ReadLong(GetSection(), key, defaultValue);
	}

	public System.Int64 ReadLong(System.String key)
	{
		return ReadLong(key, 0L);
	}

	/// <summary>
	/// A missing key yields an empty string, and FromBase64String turns that into an empty array,
	/// not null. Only text that fails to decode as base64 reaches the catch and returns null.
	/// </summary>
	public System.Byte[] ReadBytes(System.String sectionName, System.String key)
	{
		try
		{
			return System.Convert.FromBase64String(ReadString(sectionName, key));
		}
		catch
		{
		}

		return null;
	}

	public System.Byte[] ReadBytes(System.String key)
	{
		return ReadBytes(GetSection(), key);
	}

	/// <summary>
	/// Boolean.Parse accepts "True" or "False" in any case, which matches the text written by
	/// Write(bool). Any other stored text throws.
	/// </summary>
	public System.Boolean ReadBool(System.String sectionName, System.String key, System.Boolean defaultValue)
	{
		return System.Boolean.Parse(ReadString(sectionName, key, defaultValue.ToString()));
	}

	public System.Boolean ReadBool(System.String sectionName, System.String key)
	{
		return ReadBool(sectionName, key, false);
	}

	public System.Boolean ReadBool(System.String key, System.Boolean defaultValue)
	{
		return ReadBool(GetSection(), key, defaultValue);
	}

	public System.Boolean ReadBool(System.String key)
	{
		return ReadBool(GetSection(), key);
	}

	/// <summary>
	/// The int is stored as its decimal text, which ReadInt or ReadLong can read back.
	/// </summary>
	public System.Boolean Write(System.String sectionName, System.String key, System.Int32 value)
	{
		return Write(sectionName, key, value.ToString());
	}

	public System.Boolean Write(System.String key, System.Int32 value)
	{
		return Write(GetSection(), key, value);
	}

	/// <summary>
	/// The Win32 call returns nonzero on success, so false means the write failed.
	/// </summary>
	public System.Boolean Write(System.String sectionName, System.String key, System.String value)
	{
		return WritePrivateProfileString(sectionName, key, value, GetFilePath()) != 0;
	}

	public System.Boolean Write(System.String key, System.String value)
	{
		return Write(GetSection(), key, value);
	}

	public System.Boolean Write(System.String sectionName, System.String key, System.Int64 value)
	{
		return Write(sectionName, key, value.ToString());
	}

	public System.Boolean Write(System.String key, System.Int64 value)
	{
		return Write(GetSection(), key, value);
	}

	/// <summary>
	/// A null array is passed on as a null string, which the API treats as removing the key, just
	/// as DeleteKey does. An empty array is written as an empty value.
	/// </summary>
	public System.Boolean Write(System.String sectionName, System.String key, System.Byte[] value)
	{
		System.Boolean isNull = value == null;
		System.Boolean result;

		if (isNull)
		{
			result = Write(sectionName, key, (System.String)null);
		}
		else
		{
			result = Write(sectionName, key, value, 0, value.Length);
		}

		return result;
	}

	public System.Boolean Write(System.String key, System.Byte[] value)
	{
		return Write(GetSection(), key, value);
	}

	/// <summary>
	/// offset and length pick the slice to encode. A slice outside the array makes ToBase64String
	/// throw instead of returning false.
	/// </summary>
	public System.Boolean Write(System.String sectionName, System.String key, System.Byte[] value, System.Int32 offset, System.Int32 length)
	{
		System.Boolean isNull = value == null;
		System.Boolean result;

		if (isNull)
		{
			result = Write(sectionName, key, (System.String)null);
		}
		else
		{
			result = Write(sectionName, key, System.Convert.ToBase64String(value, offset, length));
		}

		return result;
	}

	public System.Boolean Write(System.String sectionName, System.String key, System.Boolean value)
	{
		return Write(sectionName, key, value.ToString());
	}

	public System.Boolean Write(System.String key, System.Boolean value)
	{
		return Write(GetSection(), key, value);
	}

	/// <summary>
	/// Passing a null value to WritePrivateProfileString removes this key from the section.
	/// </summary>
	public System.Boolean DeleteKey(System.String sectionName, System.String key)
	{
		return WritePrivateProfileString(sectionName, key, null, GetFilePath()) != 0;
	}

	public System.Boolean DeleteKey(System.String key)
	{
		return WritePrivateProfileString(GetSection(), key, null, GetFilePath()) != 0;
	}

	/// <summary>
	/// data replaces every key and value already in sectionName; nothing is merged.
	/// </summary>
	public System.Boolean WriteSection(System.String sectionName, System.String data)
	{
		return WritePrivateProfileSection(sectionName, data, GetFilePath()) != 0;
	}

	/// <summary>
	/// A null data argument makes the API remove the whole section together with its keys.
	/// </summary>
	public System.Boolean DeleteSection(System.String sectionName)
	{
		return WritePrivateProfileSection(sectionName, null, GetFilePath()) != 0;
	}

	/// <summary>
	/// The API fills the buffer with names that each end in a null character, followed by trailing
	/// nulls. Trim(new char[1]) strips '\0' from both ends, and Split(new char[1]) splits on '\0'.
	/// For example, "A\0B\0\0…" becomes "A\0B" and then ["A","B"]. A file with no sections gives a
	/// list holding one empty string. The bytes are decoded with the system ANSI code page, which the
	/// "A" functions write in. Any exception returns null.
	/// </summary>
	public System.Collections.ArrayList GetSectionNames()
	{
		System.Byte[] buffer = null;

		try
		{
			buffer = new System.Byte[32768];
			GetPrivateProfileSectionNames(buffer, 32768, GetFilePath());
			return new System.Collections.ArrayList(System.Text.Encoding.Default.GetString(buffer).Trim(new char[1]).Split(new char[1]));
		}
		catch
		{
		}

		return null;
	}
}
