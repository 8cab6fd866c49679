/*
 * Searches the memory of another process for byte patterns and returns absolute addresses. Each
 * public search looks up the process by id, refills the shared region list through LoadRegions,
 * copies each region into a managed buffer with ReadProcessMemory, searches that buffer and adds
 * the region base to any hit offset. Exact byte patterns go through the skip-table search in
 * FindPattern or through HorspoolSearcher. Text patterns are first turned by PatternParser into
 * nibble-level wildcard bytes and then matched by FindMatch. The region list and result bag are
 * instance fields replaced at the start of every search, so searches on one instance have to run
 * one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public sealed partial class MemoryScanner
{
    /// <summary>
    /// Only the id is kept; every search looks the process up again with Process.GetProcessById,
    /// uses that object's handle and disposes the object when the search returns.
    /// </summary>
    protected uint ProcessId;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<MemoryRegion> regions;

    /// <summary>
    /// Address and size are passed as 64-bit values. Callers pass 0 for the byte count and ignore
    /// the bool result, so a failed read leaves the buffer at its zero-filled state and it is still
    /// searched.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "ReadProcessMemory")]
    protected static extern bool ReadProcessMemory(IntPtr processHandle, ulong baseAddress, byte[] buffer, ulong size, int bytesRead);

    /// <summary>
    /// Writes the description of the region containing the address into the struct and returns the
    /// number of bytes written, or 0 when the address is past the end of the address space or the
    /// call fails.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "VirtualQueryEx")]
    private static extern int VirtualQueryEx(IntPtr processHandle, ulong address, out MemoryRegion region, int length);

    /// <summary>
    /// Worker threads add hits here concurrently, and ConcurrentBag makes those adds thread-safe.
    /// Its enumeration order is unspecified, so returned addresses are not sorted.
    /// </summary>
    private System.Collections.Concurrent.ConcurrentBag<UIntPtr> results =
        new System.Collections.Concurrent.ConcurrentBag<UIntPtr>();

    public MemoryScanner(uint processId)
    {
        ProcessId = processId;
    }

    protected List<MemoryRegion> GetRegions()
    {
        return regions;
    }

    protected void SetRegions(List<MemoryRegion> value)
    {
        regions = value;
    }

    /// <summary>
    /// Walks the whole address space from 0 by jumping from each region to the next. The list must
    /// already be assigned through SetRegions, because matches are appended to GetRegions().
    /// </summary>
    protected void LoadRegions(IntPtr processHandle)
    {
        ulong address = 0;
        while (true)
        {
            MemoryRegion region = new MemoryRegion();
            // Marshal.SizeOf tells the API how large the receiving struct is, which is why
            // MemoryRegion must keep its exact layout.
            int result = VirtualQueryEx(processHandle, address, out region, System.Runtime.InteropServices.Marshal.SizeOf(region));
            
            // Check for any error
            if (result == 0)
                break;

            // Only keep committed, writable regions, so that the application doesn't crash when ReadProcessMemory()
            // is called.
            if (region.State == MemoryState.Commit && (region.Protect == MemoryProtection.WriteCopy || region.Protect == MemoryProtection.ReadWrite))
                GetRegions().Add(region);

            // A region at 0x10000 with size 0x1000 makes the next query start at 0x11000, so every
            // region is visited exactly once.
            address = region.BaseAddress + region.RegionSize;
        }
    }

    /// <summary>
    /// Implements a Horspool search. It compares the pattern right to left against each window and,
    /// on a mismatch, shifts by the skip distance of the data byte under the pattern's last
    /// position. It returns the offset of the first match, or -1 when the data is shorter
    /// than the pattern or no window matches.
    /// </summary>
    protected IntPtr FindPattern(byte[] data, byte[] pattern)
    {
        int position, index, compare, last, entry;
        int[] skipTable;

        position = 0;
        last = pattern.Length - 1;
        skipTable = new int[256];

        // By default, any byte that does not occur in the pattern shifts the window by the whole
        // pattern length.
        entry = 0;
        while (entry < 256)
        {
            skipTable[entry] = pattern.Length;
            entry++;
        }

        index = 0;
        // The last pattern byte is excluded so its own shift never becomes 0. For the pattern AA
        // BB CC, last is 2, AA gets 2, BB gets 1 and every other byte keeps 3.
        while (index < last)
        {
            skipTable[pattern[index]] = last - index;
            index++;
        }

        // The window must fit completely inside the data, that is position + pattern.Length <=
        // data.Length.
        while (position <= data.Length - pattern.Length)
        {
            compare = last;
            while (compare >= 0 && data[position + compare] == pattern[compare])
                compare--;

            if (compare < 0)
                return new IntPtr(position);

            // The shift depends only on the data byte aligned with the pattern's last position,
            // wherever the mismatch happened. A BB there moves the window 1 byte in the example
            // above.
            position += skipTable[data[position + last]];
        }

        return new IntPtr(-1);
    }

    /// <summary>
    /// Scans the regions one at a time and stops at the first region whose buffer contains the
    /// pattern. It returns that absolute address, or 0 when nothing is found or the id is 0.
    /// </summary>
    public ulong FindFirstAddress(byte[] pattern)
    {
        using System.Diagnostics.Process process = System.Diagnostics.Process.GetProcessById((int)ProcessId);

        if (process.Id == 0)
            return 0;

        SetRegions(new List<MemoryRegion>());
        LoadRegions(process.Handle);

        for (int i = 0; i < GetRegions().Count; ++i)
        {
            byte[] buffer;

            // A region too large for one managed array makes the allocation throw, and that region
            // is skipped.
            try
            {
                buffer = new byte[GetRegions()[i].RegionSize];
            }
            catch (Exception)
            {
                continue;
            }

            ReadProcessMemory(process.Handle, GetRegions()[i].BaseAddress, buffer, GetRegions()[i].RegionSize, 0);

            // The region-relative offset is widened through Int64 so it can be added to the 64-bit
            // base address.
            ulong offset = (ulong)FindPattern(buffer, pattern).ToInt64();
            if (offset != ulong.MaxValue)
                return GetRegions()[i].BaseAddress + offset;
        }

        return 0;
    }

    /// <summary>
    /// Parses the text once, then searches all regions in parallel and records at most one address
    /// per region, the first match in it. When nothing is found, or the id is 0, the list holds a
    /// single zero entry instead of being empty.
    /// </summary>
    public List<UIntPtr> FindAll(string pattern)
    {
        PatternParser.PatternByte[] parsed = PatternParser.ParsePattern(pattern);
        using System.Diagnostics.Process process = System.Diagnostics.Process.GetProcessById((int)ProcessId);

        if (process.Id == 0)
            return new List<UIntPtr> { UIntPtr.Zero };

        SetRegions(new List<MemoryRegion>());
        LoadRegions(process.Handle);
        results = new System.Collections.Concurrent.ConcurrentBag<UIntPtr>();
        System.Threading.Tasks.Parallel.ForEach(GetRegions(), (MemoryRegion region, System.Threading.Tasks.ParallelLoopState state) =>
        {
            byte[] buffer = new byte[0];
            // If the allocation fails, the buffer stays empty. The read then asks for zero bytes
            // and FindMatch returns false on empty data, so the region adds nothing.
            try { buffer = new byte[region.RegionSize]; } catch (Exception) { }

            ReadProcessMemory(process.Handle, region.BaseAddress, buffer, (ulong)buffer.Length, 0);
            if (PatternParser.FindMatch(buffer, parsed, out long offset, 0))
                results.Add((UIntPtr)(region.BaseAddress + (ulong)offset));
        });

        if (results.Count > 0)
        {
            // Forces the large per-region buffers, which are now unreachable, to be collected
            // before the results are handed back.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return new List<UIntPtr>(results);
        }

        return new List<UIntPtr> { UIntPtr.Zero };
    }

    /// <summary>
    /// Same flow as the text overload, but the exact bytes are matched with FindPattern.
    /// </summary>
    public List<UIntPtr> FindAll(byte[] pattern)
    {
        using System.Diagnostics.Process process = System.Diagnostics.Process.GetProcessById((int)ProcessId);

        if (process.Id == 0)
            return new List<UIntPtr> { UIntPtr.Zero };

        SetRegions(new List<MemoryRegion>());
        LoadRegions(process.Handle);
        results = new System.Collections.Concurrent.ConcurrentBag<UIntPtr>();
        System.Threading.Tasks.Parallel.ForEach(GetRegions(), (MemoryRegion region, System.Threading.Tasks.ParallelLoopState state) =>
        {
            byte[] buffer = new byte[0];
            try { buffer = new byte[region.RegionSize]; } catch (Exception) { }

            ReadProcessMemory(process.Handle, region.BaseAddress, buffer, (ulong)buffer.Length, 0);
            ulong offset = (ulong)FindPattern(buffer, pattern).ToInt64();
            if (offset != ulong.MaxValue)
                results.Add((UIntPtr)(region.BaseAddress + offset));
        });

        if (results.Count > 0)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return new List<UIntPtr>(results);
        }

        return new List<UIntPtr> { UIntPtr.Zero };
    }

    /// <summary>
    /// Cuts the list into consecutive slices of at most size items while keeping their order. For
    /// example, 120 regions with size 50 give slices of 50, 50 and 20, and an empty list gives no
    /// slices.
    /// </summary>
    public static List<List<T>> SplitList<T>(List<T> list, int size)
    {
        if (size <= 0)
            throw new ArgumentException(StringLookup.gg(30591563));

        List<List<T>> chunks = new List<List<T>>();
        for (int i = 0; i < list.Count; i += size)
            chunks.Add(list.GetRange(i, list.Count - i > size ? size : list.Count - i));

        return chunks;
    }

    /// <summary>
    /// Splits the regions into batches of 50 and starts one dedicated thread per batch, and each
    /// thread runs Parallel.ForEach over its batch. The awaited Task.Run only starts the threads.
    /// The loop at the end polls completedChunks until it equals the batch count and then returns
    /// whatever the bag holds at that moment.
    /// </summary>
    public async System.Threading.Tasks.Task<List<UIntPtr>> FindAllAsync(string pattern)
    {
        PatternParser.PatternByte[] parsed = PatternParser.ParsePattern(pattern);
        using System.Diagnostics.Process process = System.Diagnostics.Process.GetProcessById((int)ProcessId);

        if (process.Id == 0)
            return new List<UIntPtr> { UIntPtr.Zero };

        SetRegions(new List<MemoryRegion>());
        LoadRegions(process.Handle);
        results = new System.Collections.Concurrent.ConcurrentBag<UIntPtr>();
        List<List<MemoryRegion>> chunks = SplitList<MemoryRegion>(GetRegions(), 50);
        int completedChunks = 0;
        await System.Threading.Tasks.Task.Run(async () =>
        {
            foreach (List<MemoryRegion> chunk in chunks)
            {
                // The 1000 passed to the Thread constructor is its maximum stack size in bytes.
                new System.Threading.Thread(async () =>
                {
                    System.Threading.Tasks.Parallel.ForEach(chunk, (MemoryRegion region, System.Threading.Tasks.ParallelLoopState state) =>
                    {
                        byte[] buffer = new byte[0];
                        try { buffer = new byte[region.RegionSize]; } catch (Exception) { }
                        ReadProcessMemory(process.Handle, region.BaseAddress, buffer, (ulong)buffer.Length, 0);

                        if (PatternParser.FindMatch(buffer, parsed, out long offset, 0))
                            results.Add((UIntPtr)(region.BaseAddress + (ulong)offset));
                    });
                    // Each thread counts its batch as finished here, and the final polling loop
                    // compares this counter against the batch count.
                    System.Threading.Interlocked.Increment(ref completedChunks);
                }, 1000).Start();
            }
        });

        // This loop blocks the calling thread while it polls the counter, since nothing inside it
        // awaits.
        while (true)
            if (completedChunks == chunks.Count())
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return new List<UIntPtr>(results);
            }
    }

    /// <summary>
    /// Same batching and polling scheme as the text overload, but each region's buffer is searched
    /// with FindPattern, so at most one address per region is recorded.
    /// </summary>
    public async System.Threading.Tasks.Task<List<UIntPtr>> FindAllAsync(byte[] pattern)
    {
        using System.Diagnostics.Process process = System.Diagnostics.Process.GetProcessById((int)ProcessId);

        if (process.Id == 0)
            return new List<UIntPtr> { UIntPtr.Zero };

        SetRegions(new List<MemoryRegion>());
        LoadRegions(process.Handle);
        results = new System.Collections.Concurrent.ConcurrentBag<UIntPtr>();
        List<List<MemoryRegion>> chunks = SplitList<MemoryRegion>(GetRegions(), 50);
        int completedChunks = 0;
        await System.Threading.Tasks.Task.Run(async () =>
        {
            foreach (List<MemoryRegion> chunk in chunks)
            {
                new System.Threading.Thread(async () =>
                {
                    System.Threading.Tasks.Parallel.ForEach(chunk, (MemoryRegion region, System.Threading.Tasks.ParallelLoopState state) =>
                    {
                        byte[] buffer = new byte[0];
                        try { buffer = new byte[region.RegionSize]; } catch (Exception) { }
                        ReadProcessMemory(process.Handle, region.BaseAddress, buffer, (ulong)buffer.Length, 0);

                        ulong offset = (ulong)FindPattern(buffer, pattern).ToInt64();

                        if (offset != ulong.MaxValue)
                            results.Add((UIntPtr)(region.BaseAddress + offset));
                    });
                    System.Threading.Interlocked.Increment(ref completedChunks);
                }, 1000).Start();
            }
        });

        while (true)
            if (completedChunks == chunks.Count())
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return new List<UIntPtr>(results);
            }
    }

    /// <summary>
    /// Same batching scheme, but HorspoolSearcher reports every match in a region, so one region
    /// can add many addresses.
    /// </summary>
    public async System.Threading.Tasks.Task<List<UIntPtr>> FindAllBytesAsync(byte[] pattern)
    {
        using System.Diagnostics.Process process = System.Diagnostics.Process.GetProcessById((int)ProcessId);

        if (process.Id == 0)
            return new List<UIntPtr> { UIntPtr.Zero };

        SetRegions(new List<MemoryRegion>());
        LoadRegions(process.Handle);
        results = new System.Collections.Concurrent.ConcurrentBag<UIntPtr>();
        List<List<MemoryRegion>> chunks = SplitList<MemoryRegion>(GetRegions(), 50);
        int completedChunks = 0;
        await System.Threading.Tasks.Task.Run(async () =>
        {
            foreach (List<MemoryRegion> chunk in chunks)
            {
                new System.Threading.Thread(async () =>
                {
                    System.Threading.Tasks.Parallel.ForEach(chunk, (MemoryRegion region, System.Threading.Tasks.ParallelLoopState state) =>
                    {
                        byte[] buffer = new byte[0];
                        try { buffer = new byte[region.RegionSize]; } catch (Exception) { }
                        ReadProcessMemory(process.Handle, region.BaseAddress, buffer, (ulong)buffer.Length, 0);

                        // A new searcher, with its tables rebuilt from the pattern, is created for
                        // each region. ToList runs the lazy search to completion.
                        List<int> offsets = new HorspoolSearcher(pattern).Search(buffer).ToList();

                        // Sorting orders the hits within a region, but adding them to the bag
                        // loses that order across threads.
                        offsets.Sort();
                        // Each offset is cast to uint before being added to the 64-bit base
                        // address.
                        offsets.ForEach(offset => results.Add((UIntPtr)(region.BaseAddress + (uint)offset)));
                    });
                    System.Threading.Interlocked.Increment(ref completedChunks);
                }, 1000).Start();
            }
        });

        while (true)
            if (completedChunks == chunks.Count())
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return new List<UIntPtr>(results);
            }
    }

    /// <summary>
    /// Turns hex text containing ? wildcards into per-nibble pattern bytes and matches them with a
    /// straightforward forward scan.
    /// </summary>
    public static class PatternParser
    {
        /// <summary>
        /// Keeps only hex digits and '?' and drops spaces and every other character. For example,
        /// "48 8B ?? 05" becomes "488B??05".
        /// </summary>
        public static string CleanHex(string input)
        {
            int length = input.Length;
            System.Text.StringBuilder builder = new System.Text.StringBuilder(length);
            for (int i = 0; i < length; ++i)
            {
                char c = input[i];
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f') || c == '?')
                    builder.Append(c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns 0–15 for a hex digit and -1 otherwise. ParsePattern only passes characters that
        /// survived CleanHex and handles '?' before calling, so -1 does not arise there.
        /// </summary>
        private static int HexCharToValue(char c)
        {
            if (c >= '0' && c <= '9')
                return c - '0';
            if (c >= 'A' && c <= 'F')
                return c - 'A' + 10;
            if (c >= 'a' && c <= 'f')
                return c - 'a' + 10;
            return -1;
        }

        /// <summary>
        /// Pairs the cleaned characters two at a time, with the first character as the high nibble
        /// and the second as the low one. For example, "4?" gives High value 4 with Low as a
        /// wildcard. Input with no hex digits or '?' returns null, which FindMatch treats as no
        /// match.
        /// </summary>
        public static PatternByte[] ParsePattern(string pattern)
        {
            pattern = CleanHex(pattern);
            int length = pattern.Length;
            if (length == 0)
                return null;

            var bytes = new System.Collections.Generic.List<PatternByte>((length + 1) / 2);
            // With an odd count, a lookup string is appended and the length is counted one higher,
            // so the last half byte still gets a partner.
            if (length % 2 != 0)
            {
                pattern += StringLookup.gg(30591555);
                length++;
            }

            // PatternByte is a struct, so bytes.Add stores a copy. Reusing current is safe because
            // each pair rewrites both Wildcard flags, and a wildcard nibble's stale Value is never
            // read.
            PatternByte current = new PatternByte();
            int p = 0, nibble = 0;
            while (p < length)
            {
                char c = pattern[p];
                if (c == '?')
                {
                    if (nibble == 0)
                        current.High.Wildcard = true;
                    else
                        current.Low.Wildcard = true;
                }
                else
                {
                    if (nibble == 0)
                    {
                        current.High.Wildcard = false;
                        // Masking with 15 keeps the stored value in the 0–15 nibble range.
                        current.High.Value = (byte)(HexCharToValue(c) & 15);
                    }
                    else
                    {
                        current.Low.Wildcard = false;
                        current.Low.Value = (byte)(HexCharToValue(c) & 15);
                    }
                }

                nibble++;
                if (nibble == 2)
                {
                    nibble = 0;
                    bytes.Add(current);
                }

                p++;
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Reports whether the pattern occurs anywhere in data, starting the search at offset 0.
        /// </summary>
        public static bool Matches(byte[] data, PatternByte[] pattern)
        {
            return FindMatch(data, pattern, out long offset, 0);
        }

        /// <summary>
        /// Checks the high and low halves separately and skips wildcard halves. For example, 0x4C
        /// matches High 4 with Low wildcard, but fails against High 4 with Low 0xD.
        /// </summary>
        private static bool MatchesByte(byte value, ref PatternByte patternByte)
        {
            if (!patternByte.High.Wildcard)
            {
                int high = value >> 4;
                if (high != patternByte.High.Value)
                    return false;
            }

            if (!patternByte.Low.Wildcard)
            {
                int low = value & 15;
                if (low != patternByte.Low.Value)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Scans forward from start, counting how many pattern bytes in a row have matched. It
        /// returns the first match at or after start through offset, which is -1 on null, empty or
        /// unmatched input.
        /// </summary>
        public static bool FindMatch(byte[] data, PatternByte[] pattern, out long offset, long start)
        {
            offset = -1;
            if (data == null || pattern == null)
                return false;

            long patternLength = pattern.Length;
            if (data.Length == 0 || patternLength == 0)
                return false;

            long position = start;
            long matched = 0;
            while (position < data.Length)
            {
                if (MatchesByte(data[position], ref pattern[matched]))
                {
                    matched++;
                    if (matched == patternLength)
                    {
                        offset = position - patternLength + 1;
                        return true;
                    }
                }
                else
                {
                    // Going back by the matched count and then adding one restarts the match one
                    // byte past the previous attempt's start. For example, pattern AA BB on data
                    // AA AA BB fails at index 1, restarts there, and matches with offset 2 - 2 + 1
                    // = 1.
                    position = position - matched;
                    matched = 0;
                }

                position++;
            }
            return false;
        }

        /// <summary>
        /// Collects matches that do not overlap, resuming right after the end of each one. For
        /// example, a 2-byte pattern found at 5 makes the next search start at 7. It returns false
        /// when no match is found.
        /// </summary>
        public static bool FindAllMatches(byte[] data, PatternByte[] pattern, out System.Collections.Generic.List<long> offsets)
        {
            offsets = new System.Collections.Generic.List<long>();

            long position = 0;
            long length = data.Length;
            while (length > position)
            {
                if (FindMatch(data, pattern, out long offset, position))
                {
                    offsets.Add(offset);
                    position = offset + pattern.Length;
                }
                else
                    break;
            }

            if (offsets.Count > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Tests every signature against the same data in parallel and writes each first-match
        /// offset into that signature's Offset field. A signature without a match ends with -1 and
        /// is left out. The returned array has no defined order.
        /// </summary>
        public static Signature[] FilterPatterns(byte[] data, Signature[] signatures)
        {
            var matches = new System.Collections.Concurrent.ConcurrentBag<Signature>();

            System.Threading.Tasks.Parallel.ForEach(signatures, signature =>
            {
                if (FindMatch(data, signature.GetPattern(), out signature.Offset, 0))
                    matches.Add(signature);
            });

            return matches.ToArray();
        }

        /// <summary>
        /// One pattern byte, made of two independent halves that are each either a wildcard or a
        /// fixed 0–15 value.
        /// </summary>
        public struct PatternByte
        {
            public PatternNibble High;
            public PatternNibble Low;

            public struct PatternNibble
            {
                public bool Wildcard;
                public byte Value;
            }
        }
    }

    /// <summary>
    /// Exact byte search that combines a bad-character table with a good-suffix table, as in
    /// Boyer–Moore, and shifts by the larger of the two. Search yields start offsets of all matches
    /// lazily, and an empty pattern yields nothing.
    /// </summary>
    public sealed class HorspoolSearcher
    {
        private readonly byte[] pattern;
        private readonly int[] badCharTable, goodSuffixTable;

        public HorspoolSearcher(byte[] pattern)
        {
            this.pattern = pattern;
            badCharTable = BuildBadCharTable(pattern);
            goodSuffixTable = BuildGoodSuffixTable(pattern);
        }

        public System.Collections.Generic.IEnumerable<int> Search(byte[] text)
        {
            if (pattern.Length == 0)
                yield break;

            int i = pattern.Length - 1;
            while (i < text.Length)
            {
                int j = pattern.Length - 1;

                // i and j step back together while bytes agree, and j reaching 0 means i now sits
                // at the match start.
                while (pattern[j] == text[i])
                {
                    if (j == 0)
                    {
                        yield return i;
                        break;
                    }

                    i--;
                    j--;
                }

                // The good-suffix table is indexed by how many trailing bytes matched, which is
                // pattern.Length - 1 - j.
                i += Math.Max(goodSuffixTable[pattern.Length - 1 - j], badCharTable[text[i]]);
            }
        }

        /// <summary>
        /// Gives every byte a shift of the full pattern length and then gives each pattern byte
        /// except the last its distance from the end. For example, AA BB CC gives AA 2 and BB 1.
        /// </summary>
        private static int[] BuildBadCharTable(byte[] pattern)
        {
            int[] table = new int[256];

            for (int i = 0; i < table.Length; ++i)
                table[i] = pattern.Length;

            for (int i = 0; i < pattern.Length - 1; ++i)
                table[pattern[i]] = pattern.Length - 1 - i;

            return table;
        }

        /// <summary>
        /// Entry k is how far to advance after k trailing bytes matched. The first pass uses the
        /// longest suffix that is also a prefix, and the second pass overrides entries where that
        /// suffix recurs inside the pattern. For example, the pattern A B gives the table 1, 3.
        /// </summary>
        private static int[] BuildGoodSuffixTable(byte[] pattern)
        {
            int[] table = new int[pattern.Length];

            int lastPrefixPosition = pattern.Length;
            for (int i = pattern.Length - 1; i >= 0; --i)
            {
                if (IsPrefix(pattern, i + 1))
                {
                    lastPrefixPosition = i + 1;
                }
                table[pattern.Length - 1 - i] = lastPrefixPosition - i + pattern.Length - 1;
            }

            for (int i = 0; i < pattern.Length - 1; ++i)
            {
                int slen = SuffixLength(pattern, i);
                table[slen] = pattern.Length - 1 - i + slen;
            }

            return table;
        }

        /// <summary>
        /// Reports whether the bytes from position to the end equal the pattern's opening bytes.
        /// When position equals the length, the compared part is empty and the result is true.
        /// </summary>
        private static bool IsPrefix(byte[] pattern, int position)
        {
            for (int i = position, j = 0; i < pattern.Length; ++i, ++j)
                if (pattern[i] != pattern[j])
                    return false;
            return true;
        }

        /// <summary>
        /// Counts how many bytes ending at position equal the pattern's final bytes. For example,
        /// with A B A B at position 1 the count is 2.
        /// </summary>
        private static int SuffixLength(byte[] pattern, int position)
        {
            int len = 0;
            for (int i = position, j = pattern.Length - 1; i >= 0 && pattern[i] == pattern[j]; --i, --j)
                len += 1;
            return len;
        }
    }

    /// <summary>
    /// Pairs a display text with a parsed pattern. Offset is -1 until FilterPatterns stores where
    /// the pattern first matched.
    /// </summary>
    public sealed class Signature
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string text;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private PatternParser.PatternByte[] pattern;

        public long Offset;

        public Signature(string text, PatternParser.PatternByte[] pattern)
        {
            SetText(text);
            SetPattern(pattern);
            Offset = -1;
        }

        public Signature(string text, string pattern)
        {
            SetText(text);
            // Parsing text with no hex digits or '?' stores a null pattern, and such a signature
            // never matches in FindMatch.
            SetPattern(PatternParser.ParsePattern(pattern));
            Offset = -1;
        }

        public string GetText()
        {
            return text;
        }

        private void SetText(string value)
        {
            text = value;
        }

        public PatternParser.PatternByte[] GetPattern()
        {
            return pattern;
        }

        private void SetPattern(PatternParser.PatternByte[] value)
        {
            pattern = value;
        }

        /// <summary>
        /// Returns the text, so a signature shows by its name wherever it is converted to a string.
        /// </summary>
        public override string ToString()
        {
            return GetText();
        }
    }

    /// <summary>
    /// VirtualQueryEx writes the system's region record directly into this struct, so the order and
    /// sizes of its fields must stay exactly as they are, including PartitionId and Reserved.
    /// </summary>
    public struct MemoryRegion
    {
        public ulong BaseAddress;

        public ulong AllocationBase;

        public MemoryProtection AllocationProtect;

        public int PartitionId;

        public ulong RegionSize;

        /// <summary>
        /// LoadRegions keeps a region only when State is Commit and Protect is WriteCopy or
        /// ReadWrite.
        /// </summary>
        public MemoryState State;

        public MemoryProtection Protect;

        public MemoryType Type;

        public int Reserved;
    }

    /// <summary>
    /// Win32's page protection flags, as held in MEMORY_BASIC_INFORMATION64.
    /// </summary>
    public enum MemoryProtection : uint
    {
        ReadWrite = 0x04,
        WriteCopy = 0x08
    }

    /// <summary>
    /// Win32's region state, as held in MEMORY_BASIC_INFORMATION64.
    /// </summary>
    public enum MemoryState : uint
    {
        Commit = 0x1000
    }

    /// <summary>
    /// Win32's region type, as held in MEMORY_BASIC_INFORMATION64.
    /// </summary>
    public enum MemoryType : uint
    {
    }
}
