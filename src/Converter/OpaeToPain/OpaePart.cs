/*
 * Base for every record: it holds one 700-character line and gives subclasses fixed-offset slices
 * of it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Quanotra.Common.Support.Extensions;
using Quanotra.Pain.Converter.Tools;

namespace Quanotra.Pain.Converter.OpaeToPain
{
  [SuppressMessage("ReSharper", "InconsistentNaming")]
  public abstract class OpaePart
  {
    private readonly string data;


    protected OpaePart(string data)
    {
      ExceptionThrower.ThrowIfNull(data, nameof(data));
      // Any length other than exactly 700 is rejected, which keeps the fixed offsets used by
      // subclasses in range.
      ExceptionThrower.ThrowIf(data, d => d.Length != 700, "Invalid data");
      
      this.data = data;
    }

    protected string GetTextAt(int index, int length)
    {
      // Substring throws ArgumentOutOfRangeException if index plus length passes 700.
      return this.data.Substring(index, length);
    }

    protected IEnumerable<string> GetLinesAt(int index, int nbLines, int length)
    {
      // The loop is lazy: slots are read only on enumeration, and blank slots are skipped rather
      // than returned empty.
      for (int line = 0; line < nbLines; line++)
      {
        var offset = index + line * length;
        var text = this.GetTextAt(offset, length).TrimEnd();
        if (!text.IsNullOrWhiteSpace())
        {
          yield return text;
        }
      }
    }
  }
}
