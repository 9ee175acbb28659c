/*
 * Compress walks the input once, remembering the last position of each three-byte sequence, and
 * emits either a back reference to that earlier copy or literals gathered into runs of at most 32.
 * Decompress replays the tokens, copying literals and repeating bytes from its own output, so both
 * sides must keep the same token layout.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// LZF compression of the match packets. A control byte below 32 starts a run of that many plus one literal bytes; any
/// other gives a back reference: its top 3 bits the length less 2 (7 means a length byte follows), its low 5 bits and
/// the next byte the distance less 1.
/// </summary>
public static class LzfCodec
{
    private const int MaxDistance = 8192, MaxLength = 264;

    public static byte[] Compress(byte[] input)
    {
        List<byte> output = new List<byte>();
        List<byte> literal = new List<byte>();
        Dictionary<int, int> seen = new Dictionary<int, int>();
        int i = 0;
        while (i < input.Length)
        {
            int match;
            // Key packs the three bytes themselves, so a table hit means those bytes truly repeat;
            // the distance limit keeps distance less 1 within the 13 bits the token holds.
            if (i + 2 < input.Length && seen.TryGetValue(Key(input, i), out match) && i - match <= MaxDistance)
            {
                int length = 3;
                while (i + length < input.Length && length < MaxLength && input[match + length] == input[i + length])
                    length++;
                Flush(output, literal);
                int distance = i - match - 1;
                // E.g. length 10 at distance 300: 299 gives 7 << 5 | 1 = 225, then length byte 1,
                // then 43; since length is at least 3 the top bits are nonzero, so this byte is
                // never read as a literal count.
                output.Add((byte)(Math.Min(length - 2, 7) << 5 | distance >> 8));
                if (length - 2 >= 7)
                    output.Add((byte)(length - 2 - 7));
                output.Add((byte)distance);
                for (int end = i + length; i < end; i++)
                    if (i + 2 < input.Length)
                        seen[Key(input, i)] = i;
                continue;
            }
            if (i + 2 < input.Length)
                seen[Key(input, i)] = i;
            literal.Add(input[i++]);
        }
        Flush(output, literal);
        return output.ToArray();
    }

    public static byte[] Decompress(byte[] input)
    {
        List<byte> output = new List<byte>();
        int i = 0;
        while (i < input.Length)
        {
            int control = input[i++];
            if (control < 32)
            {
                output.AddRange(new ArraySegment<byte>(input, i, control + 1));
                i += control + 1;
                continue;
            }
            int length = control >> 5;
            if (length == 7)
                length += input[i++];
            int from = output.Count - ((control & 31) << 8 | input[i++]) - 1;
            // Copying one byte at a time lets a reference overlap what it writes: distance 1 with
            // length 5 repeats the last byte five times.
            for (int k = 0; k < length + 2; k++)
                output.Add(output[from + k]);
        }
        return output.ToArray();
    }

    private static int Key(byte[] input, int i)
    {
        return input[i] | input[i + 1] << 8 | input[i + 2] << 16;
    }

    private static void Flush(List<byte> output, List<byte> literal)
    {
        for (int start = 0; start < literal.Count; start += 32)
        {
            int count = Math.Min(32, literal.Count - start);
            output.Add((byte)(count - 1));
            output.AddRange(literal.GetRange(start, count));
        }
        literal.Clear();
    }
}
