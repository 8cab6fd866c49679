/*
 * Round-trips values of several types through an IniFile backed by a temporary file. It then
 * checks the defaults for missing keys, the deletion and replacement of keys and sections, and how
 * text that does not parse is handled. Each test builds its own IniFile on the path field and
 * reads back through the same object it wrote with.
 */
using System;
using System.IO;
using Xunit;

public class IniFileTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own empty temp file, which
	/// Dispose removes afterwards.
	/// </summary>
	private readonly string path = Path.GetTempFileName();

	public void Dispose()
	{
		File.Delete(path);
	}

	[Fact]
	public void ValuesAreWrittenAndReadBack()
	{
		IniFile ini = new IniFile(path);
		Assert.True(ini.Write("Main", "Name", "some text"));
		Assert.True(ini.Write("Main", "Count", 42));
		Assert.True(ini.Write("Main", "Big", 5000000000L));
		Assert.True(ini.Write("Main", "On", true));
		Assert.True(ini.Write("Main", "Data", new byte[] { 1, 2, 255 }));

		Assert.Equal("some text", ini.ReadString("Main", "Name"));
		Assert.Equal(42, ini.ReadInt("Main", "Count"));
		Assert.Equal(5000000000L, ini.ReadLong("Main", "Big"));
		Assert.True(ini.ReadBool("Main", "On"));
		Assert.Equal(new byte[] { 1, 2, 255 }, ini.ReadBytes("Main", "Data"));

		// From here the calls without a section name use Other. The three-argument form still
		// reaches Main, as the last assertion shows.
		ini.SetSection("Other");
		Assert.True(ini.Write("Count", 7));
		Assert.True(ini.Write("Name", "other text"));
		Assert.Equal(7, ini.ReadInt("Count"));
		Assert.Equal(7L, ini.ReadLong("Count"));
		Assert.Equal("other text", ini.ReadString("Name"));
		Assert.Equal("some text", ini.ReadString("Main", "Name"));
	}

	[Fact]
	public void AMissingKeyGivesEachTypesDefault()
	{
		IniFile ini = new IniFile(path);
		ini.Write("Main", "Present", "1");
		Assert.Equal(string.Empty, ini.ReadString("Main", "Missing"));
		Assert.Equal(0, ini.ReadInt("Main", "Missing"));
		Assert.Equal(9, ini.ReadInt("Main", "Missing", 9));
		Assert.Equal(0L, ini.ReadLong("Main", "Missing"));
		Assert.False(ini.ReadBool("Main", "Missing"));
		// A missing key reads as an empty array for bytes, unlike the null that unparsable text
		// gives.
		Assert.Empty(ini.ReadBytes("Main", "Missing"));
	}

	[Fact]
	public void KeysAndSectionsAreDeletedAndReplaced()
	{
		IniFile ini = new IniFile(path);
		ini.Write("First", "Kept", "1");
		ini.Write("First", "Gone", "2");
		ini.Write("Second", "Old", "3");
		ini.Write("Third", "Any", "4");

		Assert.True(ini.DeleteKey("First", "Gone"));
		Assert.Equal(string.Empty, ini.ReadString("First", "Gone"));
		Assert.Equal("1", ini.ReadString("First", "Kept"));

		// Mono cuts an ANSI string at its first null, so only one key=value reaches the API here.
		Assert.True(ini.WriteSection("Second", "New=5\0"));
		Assert.Equal(string.Empty, ini.ReadString("Second", "Old"));
		Assert.Equal(5, ini.ReadInt("Second", "New"));

		Assert.True(ini.DeleteSection("Third"));
		// Section names come back in the order they were first written, and Third is gone.
		Assert.Equal(new object[] { "First", "Second" }, ini.GetSectionNames().ToArray());
	}

	[Fact]
	public void TextThatDoesNotParseIsRefused()
	{
		IniFile ini = new IniFile(path);
		ini.Write("Main", "Value", "not a number!");
		// Unparsable text gives null for bytes but a FormatException for a long, so callers must
		// handle both ways of failing.
		Assert.Null(ini.ReadBytes("Main", "Value"));
		Assert.Throws<FormatException>(() => ini.ReadLong("Main", "Value"));
	}
}
