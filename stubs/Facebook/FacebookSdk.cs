// Stand-in for the Facebook SDK: a plain sign-in stand-in with no network, holding only what
// FacebookController calls. It signs in the one player of settings facebookUserId/facebookUserName,
// knows the friends of setting facebookFriends ("id:name,..."), keeps app requests (gifts) per
// recipient and feed posts in memory. On the first sign-in the player finds the gifts of setting
// facebookGifts ("friend id:gift,..."), but for those the game deleted: their ids are kept in
// facebook_deleted.txt in the data folder, so a deleted request stays deleted after a restart.
using System;
using System.Collections.Generic;
using System.IO;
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
			Dictionary<string, string> friends = GetFriends();
			string[] gifts = StandInSettings.Get("facebookGifts", "").Split(',');
			List<string> deleted = new List<string>(File.Exists(DeletedFile) ? File.ReadAllLines(DeletedFile) : new string[0]);
			for(int i = 0; i < gifts.Length; i++)
			{
				string[] gift = gifts[i].Split(':');
				if(gift.Length != 2) continue;
				string from = gift[0].Trim(), name = friends.ContainsKey(from) ? friends[from] : from, data = gift[1].Trim();
				// The same id at every start: the gift's place in the setting and the recipient.
				string id = "gift" + (i + 1) + "_" + userId;
				if(!deleted.Contains(id)) requests[userId].Add(new FacebookAppRequest { id = id, fromId = from, fromName = name, toId = userId, message = name + " sent you a gift: " + data, data = data });
			}
		}
		completion(isLoggedIn);
	}

	private static string DeletedFile
	{
		get { return Path.Combine(Application.persistentDataPath, "facebook_deleted.txt"); }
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
		File.AppendAllLines(DeletedFile, new string[] { id });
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
