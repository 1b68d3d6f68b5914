/*
 * Nested float lists: two levels deep for Probability and four levels deep for Value.
 */
using System.Collections.Generic;

public class StatueProbabilityJson
{
    public List<List<float>> Probability;
    public List<List<List<List<float>>>> Value;
}
