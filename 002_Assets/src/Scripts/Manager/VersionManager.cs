/// <summary>
/// Holds one string for the game and one for each data set: base and variable settings, each
/// building, troop and gem group, and the map data. They are plain auto-properties with no checks,
/// so each value stays null until something assigns it.
/// </summary>
public class VersionManager // 数据版本管理
{
    public string Game { get; set; }
    public string VariableConfig { get; set;}
    public string BaseConfig { get; set;}
    public string TroopsConfig { get; set;}    
    public string BuildingsConfig { get; set; }
    public string DefensiveBuildingsConfig { get; set; }
    public string EconomyBuildingsConfig { get; set; }
    public string SupportBuildingsConfig { get; set; }
    public string NaturalProductsConfig { get; set; }
    public string DecorativeBuildingsConfig { get; set; }
    public string ArmoryTechnologyConfig { get; set; }
    public string AttackToolsConfig { get; set; }
    public string MapzoneConfig { get; set; }
    /// <summary>
    /// This value is kept apart from MapzoneConfig, and nothing here keeps the two in step.
    /// </summary>
    public string MapzoneIndexConfig { get; set; }
    public string AchievementsConfig { get; set; }
    public string MapIslandsConfig { get; set; }
    public string DoctorConfig { get; set; }

    // Gem config
    public string GemConfig { get; set; }
    public string GemTechnologyConfig { get; set; }
}
