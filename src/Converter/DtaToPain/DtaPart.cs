/*
 * Holds the blocks of one record part in slots indexed by the two-digit block number that opens
 * each block, and reads fixed-position text from them. Subclasses set how many slots exist and how
 * many leading blocks are required. Absent optional blocks read as null, or as no lines.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Quanotra.Pain.Converter.Tools;

namespace Quanotra.Pain.Converter.DtaToPain
{
    public abstract class DtaPart
    {
        protected DtaPart(IEnumerable<Block> blocks)
        {
            var listBlocks = new List<Block>();
            // Pre-filling with nulls makes every slot from 0 to MaxBlockNumber - 1 addressable, so
            // blocks may arrive in any order.
            while (listBlocks.Count < MaxBlockNumber)
            {
                listBlocks.Add(null);
            }

            foreach (var block in blocks)
            {
                if (block == null)
                {
                    throw new ArgumentException("Blocks cannot be null");
                }

                // Block numbers are 1-based in the text, so "03" lands in slot 2. A repeated
                // number overwrites the earlier block, and non-digits throw FormatException.
                int number = int.Parse(block.GetStringAt(0, 2), CultureInfo.InvariantCulture) - 1;
                if (number >= listBlocks.Count)
                {
                    throw new ArgumentException("Block + " + number + " is out of range");
                }

                listBlocks[number] = block;
            }

            // Blocks 1 to MinBlockNumber are mandatory, while later slots may stay null.
            for (var i = 0; i < MinBlockNumber; i++)
            {
                if (listBlocks[i] == null)
                {
                    throw new ArgumentException("Block " + i + " is missing");
                }
            }

            this.blocks = listBlocks.AsReadOnly();
        }

        protected abstract int MinBlockNumber
        {
            get;
        }

        protected abstract int MaxBlockNumber
        {
            get;
        }

        protected string GetStringAt(int blockIndex, int charIndex, int length)
        {
            var block = blocks[blockIndex];

            if (block != null)
            {
                return block.GetStringAt(charIndex, length);
            }

            return null;
        }

        protected IEnumerable<string> GetStringsAt(int blockIndex, int charIndex, int nbLines, int length)
        {
            if (blocks[blockIndex] != null)
            {
                for (int i = 0; i < nbLines; i++)
                {
                    // The lines are consecutive fixed-width fields, e.g. charIndex 10 and length
                    // 35 read at 10, 45 and 80. Blank or NUL-filled fields are skipped. Being an
                    // iterator, this reads nothing until it is enumerated.
                    int newCharIndex = charIndex + i * length;
                    string res = GetStringAt(blockIndex, newCharIndex, length);

                    if (!Tools.Converter.IsNullOrWhiteSpace(res))
                    {
                        yield return res.TrimEnd();
                    }
                }
            }
        }

        private readonly ReadOnlyCollection<Block> blocks;
    }
}
