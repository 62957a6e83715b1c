/*
 * Static wrapper that forwards a JSON string to SimpleJSON's JSONNode.Parse and returns its
 * result.
 */
using UnityEngine;
using SimpleJSON;

namespace UTNotifications
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
