// Stand-in for the Facebook SDK: a plain sign-in stand-in with no network, holding only what
// FacebookController calls. It signs in the one player of settings facebookUserId/facebookUserName,
// knows the friends of setting facebookFriends ("id:name,..."), keeps app requests (gifts) per
// recipient and feed posts in memory. On the first sign-in the player finds a "lives" gift and an
// "addmoves" booster gift from the first friend.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookAppRequest
{
	public string id;
	public string fromId;
	public string fromName;
	public string toId;
	public string message;
	public string data;
}

public class FacebookPost
{
	public string fromId;
	public string toId;
	public string title;
	public string message;
}

public static class FacebookSdk
{
	public static bool isLoggedIn;
	public static string userId;
	public static string userName;
	// recipient fid -> app requests waiting for them
	public static Dictionary<string, List<FacebookAppRequest>> requests = new Dictionary<string, List<FacebookAppRequest>>();
	public static List<FacebookPost> feed = new List<FacebookPost>();
	private static int lastRequestId;

	public static void Login(Action<bool> completion)
	{
		userId = StandInSettings.Get("facebookUserId", "");
		userName = StandInSettings.Get("facebookUserName", "");
		isLoggedIn = userId != "";
		if(isLoggedIn && !requests.ContainsKey(userId))
		{
			requests[userId] = new List<FacebookAppRequest>();
			foreach(KeyValuePair<string, string> friend in GetFriends())
			{
				Add(friend.Key, friend.Value, userId, friend.Value + " sent you a gift: lives", "lives");
				Add(friend.Key, friend.Value, userId, friend.Value + " sent you a gift: addmoves", "addmoves");
				break;
			}
		}
		completion(isLoggedIn);
	}

	public static Dictionary<string, string> GetFriends()
	{
		var friends = new Dictionary<string, string>();
		foreach(string entry in StandInSettings.Get("facebookFriends", "").Split(','))
		{
			int colon = entry.IndexOf(':');
			if(colon > 0) friends[entry.Substring(0, colon).Trim()] = entry.Substring(colon + 1).Trim();
		}
		return friends;
	}

	public static List<FacebookAppRequest> GetAppRequests()
	{
		List<FacebookAppRequest> list;
		if(!isLoggedIn || !requests.TryGetValue(userId, out list)) return new List<FacebookAppRequest>();
		return new List<FacebookAppRequest>(list);
	}

	public static string SendAppRequest(string toId, string message, string data)
	{
		if(!isLoggedIn) return null;
		return Add(userId, userName, toId, message, data).id;
	}

	public static void DeleteAppRequest(string id)
	{
		foreach(List<FacebookAppRequest> list in requests.Values)
			list.RemoveAll(r => r.id == id);
	}

	public static bool PostToFeed(string toId, string title, string message)
	{
		if(!isLoggedIn) return false;
		feed.Add(new FacebookPost { fromId = userId, toId = toId, title = title, message = message });
		return true;
	}

	private static FacebookAppRequest Add(string fromId, string fromName, string toId, string message, string data)
	{
		// The id is the request number and the recipient, as the real request ids are.
		var request = new FacebookAppRequest { id = (++lastRequestId) + "_" + toId, fromId = fromId, fromName = fromName, toId = toId, message = message, data = data };
		if(!requests.ContainsKey(toId)) requests[toId] = new List<FacebookAppRequest>();
		requests[toId].Add(request);
		return request;
	}
}
