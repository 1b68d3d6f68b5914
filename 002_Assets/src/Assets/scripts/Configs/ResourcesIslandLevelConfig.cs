/*
 * Links a base type code and a level to a list of integer steps.
 */
using System.Collections.Generic;

public class ResourcesIslandLevelConfig
{
    public int BaseType;

    public int Level;

    public List<int> Steps;
}
