/*
 * Plants random 16-byte patterns in fresh memory of the test's own process. It then checks that a
 * MemoryScanner on that process finds the planted address through raw bytes, spaced hex text,
 * wildcard text and the async searches. A process id that no process has must make the scanner
 * throw.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xunit;

public class MemoryTests
{
	[DllImport("libc")]
	private static extern IntPtr mmap(IntPtr address, UIntPtr length, int protection, int flags, int fd, IntPtr offset);

	[DllImport("libc")]
	private static extern int mprotect(IntPtr address, UIntPtr length, int protection);

	/// <summary>
	/// Plants the pattern in the middle one of three fresh pages, between two PROT_NONE pages, so
	/// that its page is a region that holds nothing else.
	/// </summary>
	private static UIntPtr Plant(byte[] pattern, int at)
	{
		int page = Environment.SystemPageSize;
		IntPtr pages = mmap(IntPtr.Zero, (UIntPtr)(3 * page), 3, 0x22, -1, IntPtr.Zero);
		mprotect(pages, (UIntPtr)page, 0);
		mprotect(pages + 2 * page, (UIntPtr)page, 0);
		Marshal.Copy(pattern, 0, pages + page + at, pattern.Length);
		// The address is returned as a UIntPtr so it compares directly with the scanner's results.
		return (UIntPtr)(ulong)(pages + page + at).ToInt64();
	}

	private static byte[] RandomPattern()
	{
		byte[] pattern = new byte[16];
		new Random().NextBytes(pattern);
		return pattern;
	}

	private static MemoryScanner OwnScanner()
	{
		return new MemoryScanner((uint)Process.GetCurrentProcess().Id);
	}

	[Fact]
	public async Task EverySearchListsAPlantedPattern()
	{
		byte[] pattern = RandomPattern();
		UIntPtr planted = Plant(pattern, 100);
		string text = BitConverter.ToString(pattern).Replace('-', ' ');
		MemoryScanner scanner = OwnScanner();

		// The pattern also lives in the managed array and the hex string, so other hits are
		// expected. This is why the test uses Contains and checks FindFirstAddress only to lie
		// between 1 and the planted address.
		Assert.Contains(planted, scanner.FindAll(pattern));
		Assert.Contains(planted, scanner.FindAll(text));
		// For 3 bytes the text "AB CD EF" becomes "?? CD ??", so the first and last bytes turn
		// into wildcards.
		Assert.Contains(planted, scanner.FindAll("??" + text.Substring(2, text.Length - 4) + "??"));
		Assert.Contains(planted, await scanner.FindAllAsync(text));
		Assert.Contains(planted, await scanner.FindAllAsync(pattern));
		Assert.Contains(planted, await scanner.FindAllBytesAsync(pattern));
		Assert.InRange(scanner.FindFirstAddress(pattern), 1UL, planted.ToUInt64());
	}

	[Fact]
	public async Task APatternThatOpensARegionIsFound()
	{
		byte[] pattern = RandomPattern();
		// Offset 0 puts the pattern at the very first byte of its region.
		UIntPtr planted = Plant(pattern, 0);
		MemoryScanner scanner = OwnScanner();

		Assert.Contains(planted, scanner.FindAll(pattern));
		Assert.Contains(planted, await scanner.FindAllAsync(pattern));
		Assert.InRange(scanner.FindFirstAddress(pattern), 1UL, planted.ToUInt64());
	}

	[Fact]
	public void AProcessIdThatNoProcessHasThrows()
	{
		Assert.Throws<ArgumentException>(() => new MemoryScanner(int.MaxValue).FindAll(new byte[] { 1 }));
	}
}
