	/*
	 * Wrapper that lets Unity's JsonUtility handle lists. JsonUtility cannot read a top-level JSON
	 * array, so raw arrays are embedded as the "list" field of an object.
	 */
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	[Serializable]
	public class Wrapper<T>
	{
	    public List<T> list;

	    public Wrapper(List<T> list)
	    {
	        this.list = list;
	    }

	    public static List<T> DeserializeRawJsonList(string raw)
	    {
	        return JsonUtility.FromJson<Wrapper<T>>("{ \"list\" : " + raw + "}").list;
	    }

	    public static string WrapAndSerializeRawList(List<T> list)
	    {
	        return JsonUtility.ToJson(new Wrapper<T>(list));
	    }

	    /// <summary>
	    /// A null or empty input returns null rather than an empty list.
	    /// </summary>
	    public static List<T> DeserializeWrappedList(string wrapped)
	    {
	        if (!string.IsNullOrEmpty(wrapped))
	        {
	            return JsonUtility.FromJson<Wrapper<T>>(wrapped).list;
	        };
	        return null;
	    }
	}
