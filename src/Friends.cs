/*
 * Models a social-network friend for the game: name parts, profile pictures, per-level high scores
 * and install state. Each Friend is looked up in GameController.Instance.friends by its fid, and
 * the avatar is stored on that registry entry, so lookups read it from there. Refresh starts a
 * download whose callback stores the picture, marks the friend initialized and raises OnInit for
 * listeners added through GetFriendsTexture. Setting highScores fills the score map and adds the
 * friend to each matching level's friendsOnLevel list. GetFriendForInvite picks a random friend
 * who has not installed the game.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenravan;

public class FriendScore:MyNullable
{
	public int score;
	public Friend friend;
	
	public FriendScore()
	{
		
	}
}

[System.Serializable]
public class FriendPoints
{
	public int points;
	public int number;
	public bool me;
	public Friend friend;
	
	public FriendPoints(Friend friend, int number, int points, bool me=false)
	{
		this.number = number;
		this.points = points;
		this.me = me;
		this.friend = friend;
	}
}

public class Friend : MyNullable
{
	
	public string id;
	public string fid;
	
	public string name;
	public string firstName;
	public string lastName;
	
	public int maxLevel;
	public int stars;
	
	public string avatarUrl;
	public Texture2D avatar;
	
	public bool installed;
	public bool me;
	
	public int overallScore;
	//Level  Score
	public Dictionary<int,int> score;
	
	public Texture2D picture_;
	public Texture2D picture;
	public Texture2D pictureSmall;
	public Texture2D pictureNormal;
	
	
	string nameURL;
	string pictureURL;
	string pictureNormalURL;
	
	bool isGetPicture;
	bool isGetPictureSmall;
	bool isGetPictureNormal;

	
	/// <summary>
	/// Splits the full name on spaces into at most two words, so "Ana Maria Lopez" gives firstName
	/// "Ana" and lastName "Maria", and a one-word name leaves lastName null.
	/// </summary>
	public Friend(string fid, string full_name)
	{
		this.fid = fid;
		name = full_name;
		
		string[] names = name.Split(' ');
		if (names.Length>1)
		{
			firstName = names[0];
			lastName = names[1];
		}
		else
		{
			firstName = name;
		}
		
		pictureURL = "https://graph.facebook.com/" + fid + "/picture?g&width=128&height=128";

		pictureNormalURL = pictureURL;
		
		isGetPicture = false;
		isGetPictureSmall = false;
		isGetPictureNormal = false;
	}
	
	event EventHandlerFriend OnInit;
	
	public string highScores
	{
		set
		{
			ParseHighScores(value);
		}
	}
	
	/// <summary>
	/// Becomes true only once the normal-size picture is in place, or once Refresh finds an avatar
	/// already on the registry entry.
	/// </summary>
	public bool initialized
	{
		get
		{
			return isGetPictureNormal;
		}
	}
	
	/// <summary>
	/// Collects uninstalled friends whose keys are not in excludeList, then makes up to 100 random
	/// picks and returns the first that maps to a non-null registry entry. It returns null if the
	/// registry is null or no friend qualifies.
	/// </summary>
	static public Friend GetFriendForInvite(List<string> excludeList)
	{
		if (GameController.Instance.friends == null)
			return null;
		
		List<string> valid = new List<string>();
		
		foreach (KeyValuePair<string, Friend> pair in GameController.Instance.friends)
		{
			if (!excludeList.Contains(pair.Key) && !pair.Value.installed)
				valid.Add(pair.Key);
		}
		
		if (valid.Count > 0)
		{
			int r=-1;
			int rCounter = 100;
			do
			{
				rCounter--;
				r = Random.Range(0, valid.Count);
				if (r>valid.Count-1)
					continue;
				string fid = valid[r];		
				if (GameController.Instance.friends.ContainsKey(fid))
				{
					if (GameController.Instance.friends[fid] !=null)
						return GameController.Instance.friends[fid];
				}
			}
			while (rCounter>0);
		}
		
		return null;

	}
	
	void SetPicture(Texture2D texture)
	{
		SetPictureU(PicSize.Square, texture);
	}
	void SetPictureSmall(Texture2D texture)
	{
		SetPictureU(PicSize.Small, texture);
	}
	void SetPictureNormal(Texture2D texture)
	{
		SetPictureU(PicSize.Normal, texture);
	}
	void SetPictureLarge(Texture2D texture)
	{
		SetPictureU(PicSize.Large, texture);
	}
	
	/// <summary>
	/// A null texture is ignored, so the flags stay false and no event fires. An 8x8 texture is
	/// swapped for the def_avatar resource before it is stored.
	/// </summary>
	void SetPictureU(PicSize size, Texture2D texture)
	{
		
		if (texture == null)
		{
			return;
		}
		
		if (texture.width == 8 && texture.height == 8)
		{
			texture = Resources.Load<Texture2D>("def_avatar");
		}
		
		if (size == PicSize.Square)
		{
			picture = texture;
			isGetPicture = true;
		}
		if (size == PicSize.Small)
		{
			pictureSmall = texture;
			isGetPictureSmall = true;
		}
		if (size == PicSize.Normal)
		{
			pictureNormal = texture;
			// The avatar is written to the registry entry for this fid, which is where
			// GetFriendsTexture and Refresh look for it.
			GameController.Instance.friends[fid].avatar = texture;
			isGetPictureNormal = true;
		}
		
		if (initialized && OnInit != null )
		{
			// An exception thrown by a listener is swallowed, so a failing handler cannot break
			// the download callback.
			try
			{
				OnInit(this);
			}
			catch {}
		}
		
		
	}
	
	/// <summary>
	/// If the registry entry already has an avatar the callback runs at once. Otherwise it waits on
	/// OnInit until the picture arrives, and RemoveListener must detach it.
	/// </summary>
	public void GetFriendsTexture(EventHandlerFriend callback)
	{
		if (GameController.Instance.friends[fid].avatar!=null)
		{
			callback(this);
		}
		else
		{
			OnInit += callback;
		}
	}
	public void RemoveListener(EventHandlerFriend callback)
	{
		OnInit -= callback;
	}
	
	public Texture2D GetFriendsTexture(PicSize size = PicSize.Normal)
	{
		
		if (size == PicSize.Square)
		{
			return picture;
		}		
		if (size == PicSize.Small)
		{
			return pictureSmall;
		}
		// Normal and Large both return the shared registry avatar with clamped wrapping, and this
		// throws if that avatar is still null.
		GameController.Instance.friends[fid].avatar.wrapMode = TextureWrapMode.Clamp;
		return GameController.Instance.friends[fid].avatar;		
		
	}
	
	public void Refresh()
	{
		// Nothing happens once the normal picture is marked as fetched, so repeat calls start no
		// new download.
		if (!isGetPictureNormal)
		{
			if (GameController.Instance.friends.ContainsKey(fid) && GameController.Instance.friends[fid].avatar == null)
			{
				try
				{
					if (!string.IsNullOrEmpty(avatarUrl))
					{
						// A stored avatarUrl takes priority over the Graph API address built in
						// the constructor.
						pictureNormalURL = avatarUrl;
					}
					WWWSingleton.Instance.RunRequestGetTexture(pictureNormalURL, SetPictureNormal);
				}
				catch (System.Exception e)
				{
					isGetPictureNormal = false;
					Debug.Log(e.Message);
				}
			}
			else
			{
				
				//Если нам повезло, и есть сбитое фейсбуком, то это действие не выполняется
				isGetPictureNormal = true;				
				
				if (initialized && OnInit != null )
				{
					try
					{
						OnInit(this);
					}
					catch {}
				}
			}
		}
	}
	
	/// <summary>
	/// Each comma-separated entry must contain a dash, and the number before it is the score. Only
	/// entries that parse move the level on, so "120-3,,95-2" gives level 1 = 120 and level 2 = 95.
	/// </summary>
	void ParseHighScores(string scores)
	{
		if (string.IsNullOrEmpty(scores))
		{
			//тут все хорошо. Просто пусто. 
			return;
		}
		
		string[] parts = scores.Split(',');
		
		if (parts.Length == 0)
		{
			Debug.LogError("[Friend] [ParseHighScores] scores data error. Scores = [" + scores + "]");
			return;
		}
		// Every assignment rebuilds the score map from scratch.
		score = new Dictionary<int, int>();
		int level = 1;
		for (int i = 0; i < parts.Length; i++)
		{
			if (string.IsNullOrEmpty(parts[i]) )
			{
				//просто пустое значение видимо
				continue;
			}
			
			string[] entryParts = parts[i].Split('-');
			if (entryParts.Length < 2) 
			{
				Debug.LogError("[Friend] [ParseHighScores] scores data error. Part[" + i + "] = [" + parts[i] + "]" );
				continue;
			}
			
			int scorePerLevel = int.Parse(entryParts[0]);
			
			if (!score.ContainsKey(level))
				score.Add(level, scorePerLevel);
			
			if (GameController.Instance.levels == null)
			{
				Debug.LogError("[Friend] [ParseHighScores] GameController.Instance.levels is NULL");
				// This return stops parsing after the first level's score has been stored.
				return;
			}
			
			if (GameController.Instance.levels.ContainsKey(level))
			{
				if (GameController.Instance.levels[level].friendsOnLevel == null)
					GameController.Instance.levels[level].friendsOnLevel = new List<Friend>();
				
				if (!GameController.Instance.levels[level].friendsOnLevel.Contains(GameController.Instance.friends[fid]))
					GameController.Instance.levels[level].friendsOnLevel.Add(GameController.Instance.friends[fid]);
			}
			else
			{
				Debug.LogError("[Friend] [ParseHighScores] Level [" + level + "] not found");
			}
			
			level++;
		}
	}
}
