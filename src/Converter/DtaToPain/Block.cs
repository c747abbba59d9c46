/*
 * Reads a text file as Windows-1252 and turns each line into a Block of exactly 128 characters.
 * Callers then cut fields out of a Block by position with GetStringAt. Reading is lazy: the file
 * opens when enumeration starts and closes when enumeration ends or is disposed. A line of any
 * other length throws FormatException only when it is reached, after earlier blocks have already
 * been yielded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Quanotra.Common.Support.Extensions;

namespace Quanotra.Pain.Converter.DtaToPain
{
    public sealed class Block
    {
        private static readonly int blockLength = 128;

        public static IEnumerable<Block> ReadBlocks(FileInfo file)
        {
            file.ThrowIfNull("file");

            // The null check sits in this method, which is not an iterator, so it throws at the
            // call; inside the iterator worker it would run only on the first MoveNext.
            return ReadBlocksWorker(file);
        }

        private static IEnumerable<Block> ReadBlocksWorker(FileInfo file)
        {
            using (StreamReader reader = new StreamReader(file.FullName, Encoding.GetEncoding("Windows-1252")))
            {
                string line;

                while ((line = reader.ReadLine()) != null)
                {
                    // ReadLine strips the line ending, so each line must hold exactly 128
                    // characters of content.
                    if (line.Length != blockLength)
                    {
                        throw new FormatException("Invalid file length. It should be a multiple of 128 chars.");
                    }

                    yield return new Block(line);
                }
            }
        }

        private Block(string data)
        {
            this.data = data;
        }
        
        private readonly string data;
        
        public string GetStringAt(int index, int length)
        {
            ExceptionThrower.ThrowIf(index, i => i < 0, "index is out of bounds");
            // index must lie in 0..127 and length must be at least 0.
            ExceptionThrower.ThrowIf(index, i => i >= Block.blockLength, "index is out of bounds");
            ExceptionThrower.ThrowIf(length, l => l < 0, "length is out of bounds");
            // The slice must end within the block. For example, index 120 with length 8 ends at
            // 128 and is allowed, while length 9 throws.
            ExceptionThrower.ThrowIf(length, l => index + l > Block.blockLength, "length is out of bounds");

            return this.data.Substring(index, length);
        }
    }
}
