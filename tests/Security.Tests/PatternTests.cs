/*
 * Exercises the pattern helpers nested in MemoryScanner on small byte arrays. It covers hex
 * cleanup, parsing with ? wildcards, single and repeated matching, signature filtering and the
 * Horspool searcher.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class PatternTests
{
	[Fact]
	public void ParsedTextWithNibbleWildcardsMatches()
	{
		// Spaces and characters that are neither hex digits nor ? are dropped.
		Assert.Equal("488B??05", MemoryScanner.PatternParser.CleanHex("48 8B ?? 05 xz"));
		MemoryScanner.PatternParser.PatternByte[] pattern = MemoryScanner.PatternParser.ParsePattern("4?");
		// A ? leaves that nibble free, so 4? takes 0x4C but not 0x5C.
		Assert.True(MemoryScanner.PatternParser.Matches(new byte[] { 0x4C }, pattern));
		Assert.False(MemoryScanner.PatternParser.Matches(new byte[] { 0x5C }, pattern));
		Assert.Null(MemoryScanner.PatternParser.ParsePattern("xyz"));
	}

	[Fact]
	public void FindMatchRestartsOneBytePastAFailedStart()
	{
		long offset;
		// The try at offset 0 fails at its second byte, since AA is not BB. The next try at offset
		// 1 succeeds.
		Assert.True(MemoryScanner.PatternParser.FindMatch(new byte[] { 0xAA, 0xAA, 0xBB }, MemoryScanner.PatternParser.ParsePattern("AA BB"), out offset, 0));
		Assert.Equal(1, offset);
		Assert.False(MemoryScanner.PatternParser.FindMatch(new byte[] { 0xAA, 0xCC }, MemoryScanner.PatternParser.ParsePattern("AA BB"), out offset, 0));
		Assert.Equal(-1, offset);
	}

	[Fact]
	public void FindAllMatchesDoesNotOverlap()
	{
		List<long> offsets;
		// After a match at 0 the search resumes at 2, past the match. So five AA bytes give 0 and
		// 2, not 0 through 3.
		Assert.True(MemoryScanner.PatternParser.FindAllMatches(new byte[] { 0xAA, 0xAA, 0xAA, 0xAA, 0xAA }, MemoryScanner.PatternParser.ParsePattern("AAAA"), out offsets));
		Assert.Equal(new long[] { 0, 2 }, offsets);
		Assert.False(MemoryScanner.PatternParser.FindAllMatches(new byte[] { 0x01 }, MemoryScanner.PatternParser.ParsePattern("AAAA"), out offsets));
	}

	[Fact]
	public void FilterPatternsKeepsMatchingSignaturesWithOffset()
	{
		MemoryScanner.Signature hit = new MemoryScanner.Signature("hit", "02 ?3");
		MemoryScanner.Signature miss = new MemoryScanner.Signature("miss", "FF");
		MemoryScanner.Signature[] kept = MemoryScanner.PatternParser.FilterPatterns(new byte[] { 0x01, 0x02, 0x03 }, new[] { hit, miss });
		Assert.Equal(new[] { hit }, kept);
		// FilterPatterns records where each signature matched, here 1 for 02 03. It sets -1 on the
		// signatures it drops.
		Assert.Equal(1, hit.Offset);
		Assert.Equal(-1, miss.Offset);
	}

	[Fact]
	public void HorspoolSearchYieldsEveryStartInOrder()
	{
		byte[] text = { 0x01, 0x02, 0x01, 0x02, 0x01, 0x03, 0x01, 0x02 };
		Assert.Equal(new[] { 0, 2, 6 }, new MemoryScanner.HorspoolSearcher(new byte[] { 0x01, 0x02 }).Search(text).ToArray());
		Assert.Empty(new MemoryScanner.HorspoolSearcher(new byte[0]).Search(text));
	}
}
