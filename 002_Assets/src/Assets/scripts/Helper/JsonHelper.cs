using System.IO;
using Newtonsoft.Json;
/// <summary>
/// Json helper.
/// </summary>
public static class JsonHelper
{
	/// <summary>
	/// 获取对象的Json字符串
	/// </summary>
	/// <returns>The json.</returns>
	/// <param name="obj">Object.</param>
	public static string ToString(object obj)
	{
		if (obj == null)
		{
			return null;
		}

		JsonSerializer js = new JsonSerializer();
		StringWriter sw = new StringWriter();
		js.Serialize(new JsonTextWriter(sw), obj);
		return sw.GetStringBuilder().ToString();
	}
	/// <summary>
	/// 将Json字符串转换为对象
	/// </summary>
	/// <example>ToObjects<BaseOutput<Dictionary<string,Person>>>(json);</example>
	/// <returns>The objects.</returns>
	/// <param name="text">字符串</param>
	/// <typeparam name="T">模型类型</typeparam>
	public static T ToObjects<T>(this string text)
	{
		JsonSerializer js = new JsonSerializer();
		StringReader reader = new StringReader(text);
        return (T)js.Deserialize(new JsonTextReader(reader), typeof(T));
	}
}
