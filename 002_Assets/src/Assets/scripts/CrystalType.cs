/// <summary>
/// 岛屿水晶的种类，按地图配置（BaseOnIslandConfig.CrystalType）中的数值读入
/// </summary>
public enum CrystalType
{
}
