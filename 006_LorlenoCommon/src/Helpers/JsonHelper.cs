/*
 * Wraps Newtonsoft.Json's JsonConvert with its default settings in both directions.
 */
using Newtonsoft.Json;

namespace Lorleno.Common.Helpers
{
	public static class JsonHelper
	{
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value);
		}

		public static T Deserialize<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
