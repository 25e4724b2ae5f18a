/*
 * Static helpers read a named field from a JSONObject as a string or long, returning null when it
 * is absent.
 */
using Defective.JSON;
using UnityEngine;
using Newtonsoft.Json;


public class JSONHelper
{
	public static string getString(JSONObject o, string key) 
	{
		if (o.HasField(key)) {
			return o[key].stringValue;
		}
		return null;
	}

	public static long? getLong(JSONObject o, string key)
	{
		if (o.HasField(key))
		{
			return o[key].longValue;
		}
		return null;
	}

}
