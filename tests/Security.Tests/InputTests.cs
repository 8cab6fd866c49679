/*
 * Checks how MemoryScanner chunks lists and which partly typed numbers TextInputFilter accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class InputTests
{
	[Fact]
	public void SplitListCutsInOrderAndRefusesSizeZero()
	{
		List<int> items = Enumerable.Range(0, 120).ToList();
		List<List<int>> chunks = MemoryScanner.SplitList(items, 50);
		// 120 items in chunks of 50 give 50, 50 and the remaining 20, and joining them keeps the
		// original order.
		Assert.Equal(new[] { 50, 50, 20 }, chunks.Select(c => c.Count));
		Assert.Equal(items, chunks.SelectMany(c => c));
		Assert.Throws<ArgumentException>(() => MemoryScanner.SplitList(items, 0));
	}

	/// <summary>
	/// A lone minus passes as a number still being typed, and a minus counts only in front. Ten
	/// digits pass but eleven do not.
	/// </summary>
	[Theory]
	[InlineData("", true, false)]
	[InlineData("12a", true, false)]
	[InlineData("12345678901", true, false)]
	[InlineData("1234567890", false, true)]
	[InlineData("-12", true, true)]
	[InlineData("-12", false, false)]
	[InlineData("--1", true, false)]
	[InlineData("-", true, true)]
	[InlineData("1.5", false, true)]
	[InlineData("1-2", true, false)]
	public void IsValidPartialNumberFollowsItsRules(string text, bool isNegAllowed, bool expected)
	{
		Assert.Equal(expected, TextInputFilter.IsValidPartialNumber(text, isNegAllowed));
	}
}
