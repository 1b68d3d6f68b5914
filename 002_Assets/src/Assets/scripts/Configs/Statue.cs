/*
 * Holds a statue's type, value, level and an integer plant time.
 */
using System;

public class Statue
{
    public StatueType Type { get; set; }

    public float Value { get; set; }

    public int Level { get; set; }

    public int PlantTime { get; set; }
}
