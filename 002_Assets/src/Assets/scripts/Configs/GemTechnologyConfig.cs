/*
 * One gem technology level: its gain, a description, and the gem counts it requires.
 */
using System.Collections.Generic;

public class GemTechnologyConfig
{
    public string Name;

    public int Level;

    public float Gain;

    public string Desc;

    public List<GemTechnologyRequire> Requires;
}
