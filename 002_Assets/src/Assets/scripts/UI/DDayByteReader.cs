using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads a text asset of Resources/Data (e.g. the tips): UTF-8 text, one entry a line, blank lines skipped.
/// </summary>
public class DDayByteReader
{
    private readonly byte[] _bytes;

    public DDayByteReader(TextAsset asset)
    {
        _bytes = asset.bytes;
    }

    public string[] ReadArray()
    {
        int start = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
        string text = Encoding.UTF8.GetString(_bytes, start, _bytes.Length - start);
        var lines = new List<string>();
        foreach (string line in text.Split('\n'))
        {
            string entry = line.TrimEnd('\r');
            if (entry.Trim().Length > 0)
            {
                lines.Add(entry);
            }
        }
        return lines.ToArray();
    }
}
